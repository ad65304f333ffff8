/*
 * Turns a line of editor-set text into a value. A literal is returned as is. Otherwise the text
 * splits into a type path, a member name and an optional argument list in parentheses, and a
 * static property, field or method of that type is read or called. Each argument is a literal or,
 * failing that, a nested Eval. Anything unresolved logs an error and yields null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Solmevio
{
	/// <summary>
	/// Evaluates one line of script set on a component in the editor: a literal ("text", 'text',
	/// a number, true, false, null), a static field or property ("Type.Member") or a static method
	/// call with literal arguments ("Namespace.Type.Method(1, 'a')"). The type is looked up by its
	/// full name in the loaded assemblies.
	/// </summary>
	public static class OktEval
	{
		#region Methods
		/// <summary>
		/// The value of sExpression; null (with an error logged) when it names nothing.
		/// </summary>
		public static object Eval(string sExpression)
		{
			string sText = sExpression.Trim();
			object pLiteral;
			if (TryLiteral(sText, out pLiteral))
			{
				return pLiteral;
			}

			string sPath = sText;
			object[] vArgs = null;
			// A call needs a '(' after the first character and a ')' at the end; "A.B.M(1, 'x')"
			// gives path "A.B.M" and arguments "1, 'x'".
			int iOpen = sText.IndexOf('(');
			if (iOpen > 0 && sText.EndsWith(")"))
			{
				sPath = sText.Substring(0, iOpen).Trim();
				vArgs = ParseArguments(sText.Substring(iOpen + 1, sText.Length - iOpen - 2));
			}

			int iDot = sPath.LastIndexOf('.');
			// The text before the last dot is the type's full name, so "Ns.Type.M" looks up
			// "Ns.Type"; a path with no dot, or starting with one, finds no type.
			Type pType = iDot > 0 ? FindType(sPath.Substring(0, iDot)) : null;
			if (pType != null)
			{
				string sMember = sPath.Substring(iDot + 1);
				const BindingFlags eFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
				if (vArgs != null)
				{
					foreach (MethodInfo pMethod in pType.GetMethods(eFlags))
					{
						// The first method returned with this name and argument count is used;
						// parameter types are not compared.
						if (pMethod.Name == sMember && pMethod.GetParameters().Length == vArgs.Length)
						{
							ParameterInfo[] vParams = pMethod.GetParameters();
							object[] vConverted = new object[vArgs.Length];
							for (int i = 0; i < vArgs.Length; i++)
							{
								// Each argument is converted to its parameter's type, so an int 1
								// can fill a float parameter; null passes unchanged.
								vConverted[i] = vArgs[i] == null ? null : Convert.ChangeType(vArgs[i], vParams[i].ParameterType, CultureInfo.InvariantCulture);
							}
							return pMethod.Invoke(null, vConverted);
						}
					}
				}
				else
				{
					// A property is tried before a field of the same name.
					PropertyInfo pProperty = pType.GetProperty(sMember, eFlags);
					if (pProperty != null)
					{
						return pProperty.GetValue(null, null);
					}
					FieldInfo pField = pType.GetField(sMember, eFlags);
					if (pField != null)
					{
						return pField.GetValue(null);
					}
				}
			}
			UnityEngine.Debug.LogError("OktEval: cannot evaluate [" + sExpression + "]");
			return null;
		}

		private static bool TryLiteral(string sText, out object pValue)
		{
			pValue = null;
			double fNumber;
			if (sText.Length >= 2 && (sText[0] == '"' || sText[0] == '\'') && sText[sText.Length - 1] == sText[0])
			{
				// The text between the quotes is kept without unescaping.
				pValue = sText.Substring(1, sText.Length - 2);
			}
			else if (sText == "true" || sText == "false")
			{
				pValue = sText == "true";
			}
			else if (double.TryParse(sText, NumberStyles.Float, CultureInfo.InvariantCulture, out fNumber))
			{
				// A number without '.' that fits in int becomes an int: "42" and "1e3" give ints,
				// while "4.0" and "3000000000" give doubles.
				pValue = sText.IndexOf('.') < 0 && fNumber >= int.MinValue && fNumber <= int.MaxValue ? (object)(int)fNumber : fNumber;
			}
			else if (sText != "null")
			{
				return false;
			}
			// Reached for "null" as well, which yields true with a null value.
			return true;
		}

		private static object[] ParseArguments(string sArgs)
		{
			List<object> lArgs = new List<object>();
			if (sArgs.Trim().Length == 0)
			{
				return lArgs.ToArray();
			}
			// Splits on the commas outside quotes.
			int iStart = 0;
			char cQuote = '\0';
			// i runs one past the end so that the last argument is taken without a trailing comma.
			for (int i = 0; i <= sArgs.Length; i++)
			{
				if (i == sArgs.Length || (sArgs[i] == ',' && cQuote == '\0'))
				{
					object pArg;
					if (!TryLiteral(sArgs.Substring(iStart, i - iStart).Trim(), out pArg))
					{
						pArg = Eval(sArgs.Substring(iStart, i - iStart));
					}
					lArgs.Add(pArg);
					iStart = i + 1;
				}
				else if (sArgs[i] == '"' || sArgs[i] == '\'')
				{
					// A quote closes only on its own character, so a ' inside "..." stays part of
					// the string.
					cQuote = cQuote == '\0' ? sArgs[i] : (cQuote == sArgs[i] ? '\0' : cQuote);
				}
			}
			return lArgs.ToArray();
		}

		private static Type FindType(string sName)
		{
			foreach (Assembly pAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type pType = pAssembly.GetType(sName);
				if (pType != null)
				{
					return pType;
				}
			}
			return null;
		}
		#endregion
	}
}
