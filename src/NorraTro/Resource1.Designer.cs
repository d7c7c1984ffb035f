using System.Resources;

namespace NorraTro
{
    internal class Resource1
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("NorraTro.Resource1", typeof(Resource1).Assembly);
                }
                return _resourceManager;
            }
        }
    }
}
