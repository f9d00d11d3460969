// Stand-in for Zenject's installers (IInstaller, ScriptableObjectInstaller<T>, MonoInstaller), written for this build.
using UnityEngine;

namespace Zenject
{
    /// <summary>What a context runs: either of the two installer kinds below.</summary>
    public interface IInstaller
    {
        void InstallBindings();
    }

    /// <summary>An asset installer; the host creates it with ScriptableObject.CreateInstance.</summary>
    public abstract class ScriptableObjectInstaller : ScriptableObject, IInstaller
    {
        public DiContainer Container { get; internal set; }

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    /// <summary>An installer component on a scene object; SceneContext.Run finds and runs it.</summary>
    public abstract class MonoInstaller : MonoBehaviour, IInstaller
    {
        public DiContainer Container { get; internal set; }

        public abstract void InstallBindings();
    }
}
