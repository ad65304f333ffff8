// Stand-in for the "IoC" container library (namespace IoC), written from the game's calls:
// bindings of a type to one instance each, built on first Build<T>(), with [Inject] properties
// filled from the bindings (an IContainer property gets the container; an unbound class a new instance) and then OnInject().
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace IoC
{
	/// <summary>Marks a public property that the container fills when it builds the object.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectAttribute : Attribute
	{
	}

	/// <summary>Implemented by objects that want a call once their [Inject] properties are set.</summary>
	public interface IInitialize
	{
		void OnInject();
	}

	/// <summary>The object a context creates; it owns the container.</summary>
	public interface IContextRoot
	{
		IContainer container { get; }
	}

	public interface IContainer
	{
		Binder<T> Bind<T>();
		T Build<T>();
	}

	/// <summary>Says what a bound type is built from.</summary>
	public class Binder<T>
	{
		private readonly UnityContainer m_pContainer;

		internal Binder(UnityContainer pContainer)
		{
			m_pContainer = pContainer;
		}

		/// <summary>One instance of T itself.</summary>
		public void AsSingle()
		{
			m_pContainer.SetBinding(typeof(T), typeof(T), null);
		}

		/// <summary>One instance of TImpl, built on first use.</summary>
		public void AsSingle<TImpl>() where TImpl : T
		{
			m_pContainer.SetBinding(typeof(T), typeof(TImpl), null);
		}

		/// <summary>The given instance, used as it is.</summary>
		public void AsSingle<TImpl>(TImpl pInstance) where TImpl : T
		{
			m_pContainer.SetBinding(typeof(T), typeof(TImpl), pInstance);
		}
	}

	public class UnityContainer : IContainer
	{
		private class Binding
		{
			public Type m_pType;
			public object m_pInstance;
		}

		private readonly Dictionary<Type, Binding> m_vBindings = new Dictionary<Type, Binding>();

		public Binder<T> Bind<T>()
		{
			return new Binder<T>(this);
		}

		public T Build<T>()
		{
			return (T)Build(typeof(T));
		}

		internal void SetBinding(Type pBound, Type pImpl, object pInstance)
		{
			m_vBindings[pBound] = new Binding { m_pType = pImpl, m_pInstance = pInstance };
		}

		private object Build(Type pType)
		{
			if (pType == typeof(IContainer))
			{
				return this;
			}

			Binding pBinding;
			if (m_vBindings.TryGetValue(pType, out pBinding) == false)
			{
				// An unbound class is built anew for each request, with its injections (Main injects
				// GameDataStorageManager into PlayerDataManager without binding it).
				if (pType.IsInterface || pType.IsAbstract)
				{
					return null;
				}
				pBinding = new Binding { m_pType = pType };
			}

			if (pBinding.m_pInstance == null)
			{
				// Stored before injection, so a cycle of bindings meets this same instance.
				pBinding.m_pInstance = Activator.CreateInstance(pBinding.m_pType, true);

				foreach (PropertyInfo pProperty in pBinding.m_pType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (pProperty.IsDefined(typeof(InjectAttribute), true))
					{
						pProperty.SetValue(pBinding.m_pInstance, Build(pProperty.PropertyType));
					}
				}

				IInitialize pInit = pBinding.m_pInstance as IInitialize;
				if (pInit != null)
				{
					pInit.OnInject();
				}
			}

			return pBinding.m_pInstance;
		}
	}

	/// <summary>
	/// A scene component that creates its root T on Awake and exposes the root's container.
	/// </summary>
	public class UnityContext<T> : MonoBehaviour where T : IContextRoot, new()
	{
		private T m_pRoot;

		public IContainer container
		{
			get { return m_pRoot.container; }
		}

		protected virtual void Awake()
		{
			m_pRoot = new T();
		}
	}
}
