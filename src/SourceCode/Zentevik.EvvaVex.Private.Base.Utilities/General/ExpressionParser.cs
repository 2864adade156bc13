/*
 * Rewrites an expression by substituting aliases, variable values and Math member names, then
 * hands the result to Evaluator to compile and run. Added values are sorted by type into three
 * maps. ParseExpression then applies the alias map, the two data-object maps and finally the plain
 * string map, each as whole-word regex replacements on the text the previous pass produced.
 * Variables, aliases and, if needed, ReplaceMathFunctions must be set up before
 * EvaluateExpression.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Reflection;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.General
{
	public class ExpressionParser
	{
		private Dictionary<string,string> mapStringString = new Dictionary<string,string>();
		private Dictionary<string,IDataObject> mapStringDataObject = new Dictionary<string,IDataObject>();
		private Dictionary<string,IDataObject[]> mapStringDataObjectArray = new Dictionary<string,IDataObject[]>();
		/// <summary>
		/// Stays null until set through SubExpressions; while null, ParseExpression skips the alias
		/// pass.
		/// </summary>
		private Dictionary<string,string> mapAliasSubExpression = null;
		private string expression;

		public ExpressionParser(string expression)
		{
			this.expression = expression;
		}

		/// <summary>
		/// Values that are neither IDataObject nor IDataObject[] are kept as their ToString text. A
		/// null value throws on ToString, and a key already present throws ArgumentException from
		/// Dictionary.Add.
		/// </summary>
		public void AddVariablesAndValues(Dictionary<string, object> mapVariableValues)
		{
			foreach (KeyValuePair<string, object> entry in mapVariableValues)
			{
				if (entry.Value is IDataObject)
				{
					mapStringDataObject.Add(entry.Key, (IDataObject)entry.Value);
				}
				else if (entry.Value is IDataObject[])
				{
					mapStringDataObjectArray.Add(entry.Key, (IDataObject[])entry.Value);
				}
				else
				{
					mapStringString.Add(entry.Key, entry.Value.ToString());
				}
			}
		}
		
		public string Expression
		{
			get
			{
				return expression;
			}
			set
			{
				expression = value;
			}
		}

		public Dictionary<string,string> SubExpressions
		{
			get
			{
				return mapAliasSubExpression;
			}
			set
			{
				mapAliasSubExpression = value;
			}
		}

		/// <summary>
		/// Maps each public static Math field and method name to its qualified form, so "Sqrt(x) *
		/// PI" becomes "Math.Sqrt(x) * Math.PI". Overloads share a name, hence the ContainsKey
		/// check for methods. Fields are added unchecked, so a second call, or a variable already
		/// named PI or E, throws ArgumentException.
		/// </summary>
		public void ReplaceMathFunctions()
		{
			FieldInfo[] fields = typeof (Math).GetFields(BindingFlags.Public | BindingFlags.Static);
			foreach (FieldInfo mathField in fields)
			{
				mapStringString.Add(mathField.Name, "Math." + mathField.Name);
			}
			foreach (MethodInfo mathMethod in typeof (Math).GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (!mapStringString.ContainsKey(mathMethod.Name))
				{
					mapStringString.Add(mathMethod.Name, "Math." + mathMethod.Name);
				}
			}
		}

		public T EvaluateExpression<T>()
		{
			string evaluateExpression = ParseExpression(expression);
			return Evaluator.GenerateCode<T>(evaluateExpression);
		}

		private string ParseExpression(string expression)
		{
			if (mapAliasSubExpression != null)
			{
				foreach (KeyValuePair<string, string> entry in mapAliasSubExpression)
				{
					// Aliases go first and ignore case, so an inserted subexpression can hold
					// variable names that the later passes replace.
					expression = Regex.Replace(expression, @"\b" + entry.Key + @"\b", entry.Value, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
				}
			}

			foreach (KeyValuePair<string, IDataObject> entry in mapStringDataObject)
			{
				// Each whole-word match of a data-object name is replaced with the result of
				// ExecuteXPathQuery.
				expression = Regex.Replace(expression, @"\b" + entry.Key + @"\b", new MatchEvaluator(ExecuteXPathQuery), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
			}

			foreach (KeyValuePair<string, IDataObject[]> entry in mapStringDataObjectArray)
			{
				// For arrays, a match runs from the name through word characters, colons and
				// slashes up to a closing bracket.
				expression = Regex.Replace(expression, @"\b" + entry.Key + @"[\w:\/]*" + @"\b" + @"]", new MatchEvaluator(ExecuteXPathQuery), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
			}

			foreach (KeyValuePair<string, string> entry in mapStringString)
			{
				// Plain values match case-sensitively, unlike the earlier passes.
				expression = Regex.Replace(expression, @"\b" + entry.Key + @"\b", entry.Value, RegexOptions.Multiline | RegexOptions.CultureInvariant);
			}

			return expression;
		}

		/// <summary>
		/// Returns "1" for every match, whatever text matched.
		/// </summary>
		private string ExecuteXPathQuery(Match data)
		{
			return "1";
		}
	}
}
