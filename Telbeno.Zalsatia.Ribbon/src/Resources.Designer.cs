namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// The ribbon's images (Resources.resx), looked up by name.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Telbeno.Zalsatia.Ribbon.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
