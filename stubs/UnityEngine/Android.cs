// Stand-in for Unity's Java bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass): a call goes to the
// C# handler registered for the Java class name (stubs/Android registers them), by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public class AndroidJavaObject {
	static Dictionary<string, object> handlers = new Dictionary<string, object>();

	// Stand-in: `handler` answers the calls made on the Java class `java_class`.
	public static void register(string java_class, object handler) {
		handlers[java_class] = handler;
	}

	string class_name;
	object bound;

	// Stand-in: wraps a C# object that answers the calls.
	public AndroidJavaObject(object handler) {
		bound = handler;
	}

	public AndroidJavaObject(string className, params object[] args) {
		class_name = className;
	}

	// The wrapped object, else the handler registered for the class name (looked up on each call).
	object handler {
		get {
			object found = null;
			if (bound == null && class_name != null) {
				handlers.TryGetValue(class_name, out found);
			}
			return bound ?? found;
		}
	}

	public void Call(string methodName, params object[] args) {
		invoke(methodName, args);
	}

	public ReturnType Call<ReturnType>(string methodName, params object[] args) {
		return convert<ReturnType>(invoke(methodName, args));
	}

	public void CallStatic(string methodName, params object[] args) {
		invoke(methodName, args);
	}

	public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
		return convert<ReturnType>(invoke(methodName, args));
	}

	public FieldType GetStatic<FieldType>(string fieldName) {
		object target = handler;
		if (target == null) {
			Debug.Log("AndroidJavaClass " + class_name + ": no stand-in for GetStatic " + fieldName);
			return default(FieldType);
		}
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
		FieldInfo field = target.GetType().GetField(fieldName, flags);
		if (field != null) {
			return convert<FieldType>(field.GetValue(target));
		}
		PropertyInfo property = target.GetType().GetProperty(fieldName, flags);
		if (property != null) {
			return convert<FieldType>(property.GetValue(target));
		}
		Debug.Log("AndroidJavaObject " + (class_name ?? target.GetType().Name) + ": no " + fieldName);
		return default(FieldType);
	}

	// The handler's public method of that name and argument count. An AndroidJavaObject argument is handed
	// over unwrapped when the parameter does not take the wrapper.
	object invoke(string method_name, object[] args) {
		object target = handler;
		args = args ?? new object[0];
		MethodInfo method = target == null ? null : target.GetType()
			.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(m => m.Name == method_name && m.GetParameters().Length == args.Length);
		if (method == null) {
			Debug.Log("AndroidJavaObject " + (class_name ?? target?.GetType().Name) + ": no stand-in for " + method_name + "(" + args.Length + " args)");
			return null;
		}
		ParameterInfo[] parameters = method.GetParameters();
		object[] values = new object[args.Length];
		for (int i = 0; i < args.Length; i++) {
			AndroidJavaObject wrapper = args[i] as AndroidJavaObject;
			bool unwrap = wrapper != null && !parameters[i].ParameterType.IsInstanceOfType(wrapper);
			values[i] = unwrap ? wrapper.handler : args[i];
		}
		return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
	}

	static T convert<T>(object value) {
		if (value == null) {
			return default(T);
		}
		if (value is T) {
			return (T)value;
		}
		if (typeof(T) == typeof(AndroidJavaObject)) {
			return (T)(object)new AndroidJavaObject(value);
		}
		return (T)Convert.ChangeType(value, typeof(T));
	}
}

public class AndroidJavaClass : AndroidJavaObject {
	public AndroidJavaClass(string className) : base(className, new object[0]) {
	}
}

}
