using System;
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.General;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ExpressionParserTests
    {
        [Fact]
        public void ExpressionParser_SubstitutesAliasesVariablesAndMathThenCompilesAndEvaluates()
        {
            var parser = new ExpressionParser("2 * radius * PI + HALF");
            parser.SubExpressions = new Dictionary<string, string> { { "half", "(width / 2)" } };
            parser.AddVariablesAndValues(new Dictionary<string, object> { { "radius", 3 }, { "width", 10 } });
            parser.ReplaceMathFunctions();

            Assert.Equal(6 * Math.PI + 5, parser.EvaluateExpression<double>(), 12);

            parser.Expression = "Sqrt(radius * 12) + Max(radius, 2)";
            Assert.Equal(9.0, parser.EvaluateExpression<double>());

            parser.Expression = "radius * width > 29";
            Assert.True(parser.EvaluateExpression<bool>());

            parser.Expression = "Radius +";
            var e = Assert.Throws<Exception>(() => parser.EvaluateExpression<int>());
            Assert.StartsWith("Error Compiling Expression: ", e.Message);
        }
    }
}
