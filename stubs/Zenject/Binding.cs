// Stand-in for Zenject's fluent binding syntax (Bind<T>().From.../AsSingle/WithArguments/NonLazy), written for this build.
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal sealed class Binding
    {
        internal readonly List<Type> Contracts = new List<Type>();
        internal Type Concrete;
        internal bool FromHierarchy, Single, NonLazy;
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

        public BindingBuilder WithArguments<T1>(T1 a)
        {
            return Arg(typeof(T1), a);
        }

        public BindingBuilder WithArguments<T1, T2>(T1 a, T2 b)
        {
            return Arg(typeof(T1), a).Arg(typeof(T2), b);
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
