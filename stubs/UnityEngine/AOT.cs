// Stand-in for the Unity engine: AOT.MonoPInvokeCallbackAttribute (marks native callbacks; no effect here).
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
