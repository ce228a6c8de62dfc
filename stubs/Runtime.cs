// Stand-in for the script runtime that decompiled scripts call (Boo.Lang and UnityScript.Lang):
// the callable interface, value coercion and enumeration over a collection.
using System;
using System.Collections;

namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type toType)
		{
			return value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj)
		{
			IEnumerable e = obj as IEnumerable;
			return e == null ? new object[] { obj }.GetEnumerator() : e.GetEnumerator();
		}

		/// <summary>Writes a loop variable back into its collection; the collections walked here
		/// hold references, so nothing needs writing.</summary>
		public static void Update(IEnumerator e, object value) { }
	}
}
