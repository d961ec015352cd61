// Stand-in for the Unity engine: the Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJNIHelper), calling .NET methods by name.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	/// <summary>
	/// A Java object. Call and Call&lt;T&gt; run the method of that name on the object's own type, so a
	/// stand-in for a Java object derives from this class and declares its Java methods.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		public void Call(string methodName, params object[] args)
		{
			JavaReflection.Call(this, methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return (T)JavaReflection.Call(this, methodName, args);
		}

		/// <summary>
		/// Reads the field or property of that name.
		/// </summary>
		public T Get<T>(string fieldName)
		{
			return (T)JavaReflection.Get(this, GetType(), fieldName, BindingFlags.Instance);
		}

		public T GetStatic<T>(string fieldName)
		{
			return (T)GetStaticMember(fieldName);
		}

		protected virtual object GetStaticMember(string fieldName)
		{
			return JavaReflection.Get(null, GetType(), fieldName, BindingFlags.Static);
		}

		public virtual IntPtr GetRawObject()
		{
			return IntPtr.Zero;
		}

		public virtual void Dispose()
		{
		}
	}

	/// <summary>
	/// A Java class. Only the Unity player is known: its "currentActivity" is the object the host
	/// sets in CurrentActivity (the stand-in for the phone's plugin activity).
	/// </summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public const string UnityPlayer = "com.unity3d.player.UnityPlayer";

		/// <summary>
		/// Host API: the activity that the Unity player hands out.
		/// </summary>
		public static AndroidJavaObject CurrentActivity { get; set; }

		private readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		protected override object GetStaticMember(string fieldName)
		{
			if (className == UnityPlayer && fieldName == "currentActivity")
			{
				if (CurrentActivity == null)
				{
					throw new InvalidOperationException("AndroidJavaClass.CurrentActivity is not set: the host installs the plugin stand-in first");
				}
				return CurrentActivity;
			}
			throw new MissingFieldException(className, fieldName);
		}
	}

	/// <summary>
	/// A .NET object implementing a Java interface; the Java side calls its methods by name
	/// through Invoke.
	/// </summary>
	public class AndroidJavaProxy
	{
		private readonly string javaInterface;

		public AndroidJavaProxy(string javaInterface)
		{
			this.javaInterface = javaInterface;
		}

		/// <summary>
		/// Runs the method of that name (any access level) with these arguments and returns its result.
		/// </summary>
		public virtual object Invoke(string methodName, params object[] args)
		{
			return JavaReflection.Call(this, methodName, args);
		}
	}

	/// <summary>
	/// A Java byte array. GetRawObject hands out a new handle to a copy of the bytes each time;
	/// AndroidJNIHelper.ConvertFromJNIArray reads and frees it.
	/// </summary>
	public class AndroidJavaByteArray : AndroidJavaObject
	{
		private readonly byte[] bytes;

		public AndroidJavaByteArray(byte[] bytes)
		{
			this.bytes = (byte[])bytes.Clone();
		}

		public override IntPtr GetRawObject()
		{
			return GCHandle.ToIntPtr(GCHandle.Alloc(bytes));
		}
	}

	public class AndroidJNIHelper
	{
		/// <summary>
		/// Copies the Java array behind the handle into a managed array (T = byte[]) and frees the handle.
		/// </summary>
		public static T ConvertFromJNIArray<T>(IntPtr array)
		{
			if (typeof(T) != typeof(byte[]))
			{
				throw new NotSupportedException("ConvertFromJNIArray supports byte[] only");
			}
			if (array == IntPtr.Zero)
			{
				return default(T);
			}
			GCHandle handle = GCHandle.FromIntPtr(array);
			byte[] bytes = (byte[])handle.Target;
			handle.Free();
			return (T)(object)(byte[])bytes.Clone();
		}
	}

	/// <summary>
	/// Finds members by name for the bridge.
	/// </summary>
	internal static class JavaReflection
	{
		private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;

		public static object Call(object target, string methodName, object[] args)
		{
			if (args == null)
			{
				args = new object[0];
			}
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(Any | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (method.Name == methodName && Fits(method.GetParameters(), args))
					{
						try
						{
							return method.Invoke(target, args);
						}
						catch (TargetInvocationException e)
						{
							ExceptionDispatchInfo.Capture(e.InnerException).Throw();
							throw;
						}
					}
				}
			}
			throw new MissingMethodException(target.GetType().Name, methodName);
		}

		public static object Get(object target, Type type, string name, BindingFlags kind)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, Any | kind | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field.GetValue(target);
				}
				PropertyInfo property = type.GetProperty(name, Any | kind | BindingFlags.DeclaredOnly);
				if (property != null)
				{
					return property.GetValue(target);
				}
			}
			throw new MissingFieldException(target != null ? target.GetType().Name : "static", name);
		}

		private static bool Fits(ParameterInfo[] parameters, object[] args)
		{
			if (parameters.Length != args.Length)
			{
				return false;
			}
			for (int i = 0; i < args.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
