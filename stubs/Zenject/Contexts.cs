// Stand-in for Zenject's ProjectContext and SceneContext: the entries the host calls to run installers, written for this build.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public static class ProjectContext
    {
        /// <summary>The project container; SceneContext.Run uses it as parent when none is given.</summary>
        public static DiContainer Container { get; set; }

        /// <summary>Installs the project bindings, creates NonLazy ones, then calls Initialize in binding order.</summary>
        public static DiContainer Run(IEnumerable<IInstaller> installers)
        {
            Container = new DiContainer();
            ContextRunner.Run(Container, installers, null);
            return Container;
        }
    }

    public static class SceneContext
    {
        /// <summary>
        /// Makes a container (child of parent, or of ProjectContext.Container), runs the given installers and
        /// then the MonoInstallers under the roots (the active scene's roots when null), injects every
        /// MonoBehaviour under the roots (inactive ones too), creates NonLazy bindings and calls Initialize
        /// in binding order. Activating the roots is left to the caller.
        /// </summary>
        public static DiContainer Run(DiContainer parent = null, IEnumerable<IInstaller> installers = null, IEnumerable<GameObject> roots = null)
        {
            var container = new DiContainer(parent ?? ProjectContext.Container);
            container.SearchRoots = (roots ?? SceneManager.GetActiveScene().GetRootGameObjects()).Where(r => r != null).ToList();
            ContextRunner.Run(container, installers, container.SearchRoots);
            return container;
        }
    }

    internal static class ContextRunner
    {
        internal static void Run(DiContainer container, IEnumerable<IInstaller> installers, List<GameObject> roots)
        {
            var all = new List<IInstaller>(installers ?? Enumerable.Empty<IInstaller>());
            if (roots != null)
            {
                all.AddRange(roots.SelectMany(r => r.GetComponentsInChildren<MonoInstaller>(true)));
            }
            foreach (IInstaller installer in all)
            {
                switch (installer)
                {
                    case ScriptableObjectInstaller i: i.Container = container; break;
                    case MonoInstaller i: i.Container = container; break;
                }
                installer.InstallBindings();
            }
            if (roots != null)
            {
                foreach (MonoBehaviour mb in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
                {
                    container.Inject(mb);
                }
            }
            foreach (IInitializable i in container.ResolveRoots())
            {
                i.Initialize();
            }
        }
    }
}
