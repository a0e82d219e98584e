namespace CreateInstaller.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, images, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode( "System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0" )]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ( object.ReferenceEquals( resourceMan, null ) )
                {
                    System.Resources.ResourceManager manager = new System.Resources.ResourceManager( "CreateInstaller.Properties.Resources", typeof( Resources ).Assembly );
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// PyCreate (create.py), the module the installer puts into Python's site-packages.
        /// </summary>
        internal static byte[] create
        {
            get
            {
                object obj = ResourceManager.GetObject( "create", resourceCulture );
                return ( ( byte[] )( obj ) );
            }
        }
    }
}
