/*
 * Compiles an expression string at run time into a one-method class and returns the value it
 * computes as T; ExpressionParser passes it the expression after all its substitutions.
 */
using System.CodeDom;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Text;

namespace Zentevik.EvvaVex.Private.Base.Utilities.General
{
	internal class Evaluator
	{
		internal static T GenerateCode<T>(string expression)
		{
			// 1. Create the CodeDom program graph
			CodeCompileUnit ccu = new CodeCompileUnit();
			CodeNamespace cn = new CodeNamespace("Expressions");
			ccu.Namespaces.Add(cn);
			cn.Imports.Add(new CodeNamespaceImport("System"));
			CodeTypeDeclaration ctd = new CodeTypeDeclaration("RunTimeClass");
			cn.Types.Add(ctd);
			CodeMemberMethod cmm = new CodeMemberMethod();
			cmm.Name = "Evaluate";
			cmm.Attributes = MemberAttributes.Static | MemberAttributes.Public;
			cmm.ReturnType = new CodeTypeReference(typeof(T));
			// The expression text is given as the returned argument's name, so the generated
			// Evaluate returns that text as written, e.g. "Math.Sqrt(4)".
			cmm.Statements.Add(new CodeMethodReturnStatement(new CodeArgumentReferenceExpression(expression)));
			ctd.Members.Add(cmm);
			// 2. Compile the DOM program graph
			CompilerParameters cp = new CompilerParameters();
			CompilerResults cr = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromDom(cp, ccu);
			// Any compile error stops evaluation with an exception that lists every error text,
			// one per line.
			if (cr.Errors.HasErrors)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Error Compiling Expression: ");
				foreach (CompilerError err in cr.Errors)
				{
					sb.AppendFormat("{0}\n", err.ErrorText);
				}
				throw new System.Exception("Error Compiling Expression: " + sb.ToString());
			}

			// 3. Invoke the method from the code graph
			object o = cr.CompiledAssembly.CreateInstance("Expressions.RunTimeClass");
			// Evaluate is static, so the created instance only serves to reach its type; the
			// method is declared to return T, so the cast matches.
			MethodInfo mi = o.GetType().GetMethod("Evaluate", BindingFlags.Public | BindingFlags.Static);
			return (T)mi.Invoke(o, null);
		}
	}
}
