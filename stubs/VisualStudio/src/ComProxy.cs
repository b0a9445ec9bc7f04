// Stands in for COM (the IDE's automation objects): a managed object answers for the COM
// interfaces it is handed out as. A call on the interface runs the object's public member of the
// same name and parameter count (properties as get_X/set_X, events as add_X/remove_X); a member
// the object lacks throws NotImplementedException. A member that two of the interfaces declare
// differently is written InterfaceName_member (e.g. CommandBarComboBox_get_Style).
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
	public sealed class ComProxy : RealProxy, IRemotingTypeInfo
	{
		readonly object target;
		readonly Type[] interfaces;
		string typeName;

		ComProxy(object target, Type[] interfaces)
			: base(typeof(MarshalByRefObject))
		{
			this.target = target;
			this.interfaces = interfaces;
			typeName = interfaces.Length > 0 ? interfaces[0].FullName : target.GetType().FullName;
		}

		/// <summary>The object as the given interfaces.</summary>
		public static object Create(object target, params Type[] interfaces)
		{
			return new ComProxy(target, interfaces).GetTransparentProxy();
		}

		/// <summary>The object behind a proxy made here (or the object itself).</summary>
		public static object Unwrap(object o)
		{
			if (o != null && RemotingServices.IsTransparentProxy(o))
			{
				ComProxy proxy = RemotingServices.GetRealProxy(o) as ComProxy;
				if (proxy != null)
					return proxy.target;
			}
			return o;
		}

		public string TypeName { get { return typeName; } set { typeName = value; } }

		public bool CanCastTo(Type fromType, object o)
		{
			if (fromType.IsInstanceOfType(target))
				return true;
			foreach (Type type in interfaces)
				if (fromType.IsAssignableFrom(type))
					return true;
			return false;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			// A member of a control's own interface (e.g. _CommandBarComboBox.Style) may be written
			// as InterfaceName_member when another interface has one of the same name.
			MethodInfo method = Find(call.MethodBase.DeclaringType.Name.TrimStart('_') + "_" + call.MethodName, args.Length);
			if (method == null)
				method = Find(call.MethodName, args.Length);
			if (method == null)
				return new ReturnMessage(new NotImplementedException(call.MethodBase.DeclaringType.Name + "." + call.MethodName), call);
			// An optional argument left out (Type.Missing) reaches the object as null.
			object[] values = (object[])args.Clone();
			for (int i = 0; i < values.Length; i++)
				if (values[i] == Missing.Value)
					values[i] = null;
			try
			{
				object result = method.Invoke(target, values);
				args = values;
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}
			catch (TargetInvocationException e)
			{
				return new ReturnMessage(e.InnerException, call);
			}
		}

		MethodInfo Find(string name, int count)
		{
			foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				if (method.Name == name && method.GetParameters().Length == count)
					return method;
			return null;
		}
	}
}
