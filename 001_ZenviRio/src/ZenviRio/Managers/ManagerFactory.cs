using log4net;
using log4net.Config;

namespace ZenviRio.Managers
{
    /// <summary>
    /// The manager returned is not yet bound to an application. Call Init or one of the
    /// settings-file methods before any entry operation.
    /// </summary>
    internal class ManagerFactory
    {
        /// <summary>
        /// Creates a concrete instance of an IManager storage provider implementation for the specified type.
        /// </summary>
        public static IManager CreateManager(ManagerType type, string appName)
        {
            IManager m = null;
            switch (type)
            {
                case ManagerType.MANAGER_TYPE_XML:
                    m = new Impl.XmlManager();
                    break;
                case ManagerType.MANAGER_TYPE_REGISTRY:
                    m = new Impl.RegistryManager();
                    break;
            }
            return m;
        }
    }
}
