// Stand-in for Zenject's fluent binding syntax (Bind<T>().To/From.../AsSingle/WithArguments/NonLazy), written for this build.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    internal sealed class Binding
    {
        internal readonly List<Type> Contracts = new List<Type>();
        internal Type Concrete;
        internal object Instance;
        internal bool HasInstance, InstanceInjected, FromHierarchy, Single, NonLazy;
        internal readonly List<KeyValuePair<Type, object>> Args = new List<KeyValuePair<Type, object>>();
    }

    /// <summary>What Bind... returns; every step returns the same builder.</summary>
    public class BindingBuilder
    {
        internal readonly Binding Binding;

        internal BindingBuilder(Binding binding)
        {
            Binding = binding;
        }

        public BindingBuilder To<TImpl>()
        {
            Type impl = typeof(TImpl);
            Type bad = Binding.Contracts.FirstOrDefault(c => !c.IsAssignableFrom(impl));
            if (bad != null)
            {
                throw new ZenjectException($"'{impl}' cannot be bound to '{bad}'");
            }
            Binding.Concrete = impl;
            return this;
        }

        public BindingBuilder FromInstance(object instance)
        {
            Binding.Instance = instance;
            Binding.HasInstance = true;
            return this;
        }

        /// <summary>Finds the component (or interface) under the scene roots, inactive ones included.</summary>
        public BindingBuilder FromComponentInHierarchy()
        {
            Binding.FromHierarchy = true;
            return this;
        }

        public BindingBuilder AsSingle()
        {
            Binding.Single = true;
            return this;
        }

        public BindingBuilder AsTransient()
        {
            Binding.Single = false;
            return this;
        }

        public BindingBuilder WithArguments<T1>(T1 a)
        {
            return Arg(typeof(T1), a);
        }

        public BindingBuilder WithArguments<T1, T2>(T1 a, T2 b)
        {
            return Arg(typeof(T1), a).Arg(typeof(T2), b);
        }

        /// <summary>Constructor arguments, each used for the first unfilled parameter its type fits.</summary>
        public BindingBuilder WithArguments(params object[] args)
        {
            foreach (object a in args)
            {
                Arg(a?.GetType() ?? typeof(object), a);
            }
            return this;
        }

        public BindingBuilder NonLazy()
        {
            Binding.NonLazy = true;
            return this;
        }

        private BindingBuilder Arg(Type type, object value)
        {
            Binding.Args.Add(new KeyValuePair<Type, object>(type, value));
            return this;
        }
    }
}
