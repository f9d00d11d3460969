// Stand-in for Zenject's [Inject] attribute, IInitializable and ZenjectException, written for this build.
using System;

namespace Zenject
{
    /// <summary>Marks a field or property (any access, base classes too) that DiContainer.Inject fills.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>Bindings with this contract are created and initialized once their context has installed.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }
}
