// Replacement for the maker's context framework, which creates the program's classes: a context is
// a proxy of its interface and makes what its properties declare, once, asking its parent for the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldarix.ObjectPanarchy.Panarchy.Attributes;

namespace Daldarix.Common.Interfaces.Contexts {
	public interface IContextManager {
		T PromoteDefault<T>();
	}

	public interface IBootstrapBaseContext {
		T Get<T>();
		T CreateChildContext<T>();
	}
}

namespace Daldarix.ObjectPanarchy.Panarchy.Attributes {
	[AttributeUsage(AttributeTargets.Property)]
	public class ImplementationAttribute : Attribute {
		public ImplementationAttribute(Type type) { Type = type; }
		public Type Type { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class ProvidesAttribute : Attribute {
		public ProvidesAttribute(Type type) { Type = type; }
		public Type Type { get; private set; }
	}
}

namespace Daldarix.ObjectPanarchy.Panarchy {
	using Daldarix.Common.Interfaces.Contexts;

	public class ContextManager : IContextManager {
		public static IContextManager CreateStandaloneManager() {
			return new ContextManager();
		}

		public T PromoteDefault<T>() {
			return (T)Context.Create(typeof(T), null);
		}
	}

	public class Context : DispatchProxy {
		private readonly Dictionary<PropertyInfo, object> instances = new Dictionary<PropertyInfo, object>();
		private Type contract;
		private Context parent;

		internal static object Create(Type contract, Context parent) {
			var context = (Context)typeof(DispatchProxy).GetMethod("Create").MakeGenericMethod(contract, typeof(Context)).Invoke(null, null);
			context.contract = contract;
			context.parent = parent;
			return context;
		}

		// CreateChildContext makes a child; Get, GetService and property getters resolve their return type.
		protected override object Invoke(MethodInfo method, object[] args) {
			if (method.Name == "CreateChildContext") {
				return Create(method.ReturnType, this);
			}
			return Resolve(method.ReturnType);
		}

		private object Resolve(Type type) {
			for (Context context = this; context != null; context = context.parent) {
				PropertyInfo property = context.Declaring(type);
				if (property != null) {
					object instance;
					if (!context.instances.TryGetValue(property, out instance)) {
						var implementation = property.GetCustomAttribute<ImplementationAttribute>();
						instance = context.Make(implementation != null ? implementation.Type : property.PropertyType);
						context.instances[property] = instance;
					}
					return instance;
				}
			}
			return Make(type);
		}

		private PropertyInfo Declaring(Type type) {
			return new[] { contract }.Concat(contract.GetInterfaces()).SelectMany(i => i.GetProperties())
				.FirstOrDefault(p => p.PropertyType == type || p.GetCustomAttributes<ProvidesAttribute>().Any(a => a.Type == type));
		}

		private object Make(Type type) {
			ConstructorInfo constructor = type.GetConstructors().Single();
			return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
		}
	}
}
