namespace Roomba_Simulator.Properties
{
    /// <summary>
    /// The user's choices, kept between runs: the startup camera mode, the debug drawing options and the robot's colour.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    [System.CodeDom.Compiler.GeneratedCode( "Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0" )]
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ( ( Settings )( System.Configuration.ApplicationSettingsBase.Synchronized( new Settings() ) ) );

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// The Camera.CameraMode the 3D view starts in.
        /// </summary>
        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue( "0" )]
        public int StartupViewMode
        {
            get
            {
                return ( ( int )( this[ "StartupViewMode" ] ) );
            }
            set
            {
                this[ "StartupViewMode" ] = value;
            }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue( "False" )]
        public bool ShowBoundingBoxes
        {
            get
            {
                return ( ( bool )( this[ "ShowBoundingBoxes" ] ) );
            }
            set
            {
                this[ "ShowBoundingBoxes" ] = value;
            }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue( "False" )]
        public bool ShowIntersectionRays
        {
            get
            {
                return ( ( bool )( this[ "ShowIntersectionRays" ] ) );
            }
            set
            {
                this[ "ShowIntersectionRays" ] = value;
            }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue( "LightGray" )]
        public System.Drawing.Color RobotColor
        {
            get
            {
                return ( ( System.Drawing.Color )( this[ "RobotColor" ] ) );
            }
            set
            {
                this[ "RobotColor" ] = value;
            }
        }
    }
}
