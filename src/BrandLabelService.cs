using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;

using JaldeMex.Cet.Shell;
using JaldeMex.Cet.LookAndFeel;
using PowerSuiteLight.Launcher.Properties;

namespace PowerSuiteLight.Launcher
{
    /// <summary>
    /// This class describes the SoMove LightApplication and provides all the "brand" information.
    /// </summary>
    public class BrandLabelService: IToolIdentity
    {
        /// <summary>
        /// Values compared against FdtSchemaPathHint. The comparison is case-sensitive, and any
        /// other value, including empty, falls back to CommonAppDataPath.
        /// </summary>
        private const string EXECUTABLE_PATH = "ExecutablePath";
        private const string COMMON_APP_DATA_PATH = "CommonAppDataPath";
        private const string CUSTOM_PATH = "Custom";

        /// <summary>
        /// Fixed at construction and never changed afterwards.
        /// </summary>
        private readonly string toolDataPath = string.Empty;
        
        /// <summary>
        /// Marks this as the constructor ObjectBuilder uses when the container creates the service.
        /// </summary>
        [InjectionConstructor]
        public BrandLabelService()
        {            
           string origin = Settings.Default.FdtSchemaPathHint;
           if (origin == EXECUTABLE_PATH)
               toolDataPath = Application.StartupPath;
           else if (origin == CUSTOM_PATH)
               toolDataPath = Settings.Default.FdtSchemaPath;
           else
               toolDataPath = Application.CommonAppDataPath;

           // Creates the folder up front so consumers of ToolDataPath can rely on it existing. An
           // invalid or null custom path makes construction throw.
           if (!Directory.Exists(toolDataPath))
               Directory.CreateDirectory(toolDataPath);                       
        }
        #region IToolIdentity members

        /// <summary>
        /// Application Name.
        /// <remarks>
        /// Displayed on Balloons, messageboxes, Application login dialog and chapplication(not used in UI layer now).
        /// </remarks>
        /// </summary>
        public string ProgramName
        {
            // This name is also a segment of the registry paths written by RegistrySetup, so
            // changing it moves those keys.
            get { return Resources.DT_ApplicationName; }
        }

        /// <summary>
        /// Application Version.
        /// </summary>
        public string ProgramVersion
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                Version version = assembly.GetName().Version;
                return string.Format(Resources.DT_BuildVersionFormat, version.Major, version.Minor,
                    version.Build, version.Revision);
            }
        }

        /// <summary>
        /// Which determinant is it built from.
        /// </summary>
        public string Determinant
        {
            get
            {
                return Resources.DT_DeterminantVersion;
            }
        }

        /// <summary>
        /// Product Quality Level - alpha, beta, release?
        /// </summary>
        public PrgQualityLevel ProductQualityLevel
        {
            get
            {
                return PrgQualityLevel.Release;
            }
        }

        /// <summary>
        /// Development Version number. We put this in the ImgFileHead.
        /// </summary>
        public string DevelopmentVersion
        {
            get
            {
                // initialize
                Assembly assembly = Assembly.GetExecutingAssembly();
                return assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// AboutURLText - the text to display instead of the URL
        /// </summary>
        public string AboutURLText
        {
            get
            {
                return Resources.DT_AbourURLText;
            }
        }

        /// <summary>
        /// The HREF of the Icon beside the About Box
        /// </summary>
        public string AboutURL
        {
            get
            {
                return Resources.DT_AboutURL;
            }
        }

        /// <summary>
        /// Link to the website
        /// </summary>
        public string ToolStripText
        {
            get
            {
				return Resources.DT_ToolStripURLText;
            }
        }

        /// <summary>
        /// Link to the website
        /// </summary>
        public string ToolStripURL
        {
            get
            {
				return Resources.DT_ToolStripURL;
            }
        }

        /// <summary>
        /// Link to the register URL
        /// </summary>
        public string RegisterURL
        {
            get
            {
				return Resources.DT_RegistrationURL;
            }
        }

        /// <summary>
        /// MainIcon, displayed in MainForm, can be set to null
        /// </summary>
        public Icon MainIcon
        {
            get
            {
                return Resources.MainIcon;
            }
        }

        /// <summary>
        /// ToolStripLogo
        /// </summary>
        public Image ToolStripLogo
        {
            get
            {
				// The splash logo is reused for the tool strip, the desktop image and the splash
				// screen.
				return Resources.Img_BrandLogo_Splash;
            }
        }

        /// <summary>
        /// Desktop Image
        /// </summary>
        public Image DesktopImage
        {
            get
            {
				return Resources.Img_BrandLogo_Splash;
            }
        }

        /// <summary>
        /// Brand Tag Image
        /// </summary>
        public Image BrandTagImage
        {
            get
            {
				return Resources.Img_Brand_tag;
            }
        }

        /// <summary>
        /// The error flag set to true turns any use of this property into a compile error.
        /// </summary>
        [Obsolete("This method is obsolete use AboutBrandLogoImage and SplashBrandLogoImage Instead", true)]
        public Image BrandLogoImage
        {
            get
            {
				return Resources.Img_BrandLogo_Splash;
            }
        }

        public string ToolDataPath
        {
            get
            {
                return toolDataPath;
            }
        }

        #endregion

        #region ISplashIdentity

        /// <summary>
        /// About logo Image
        /// </summary>
        public Image AboutBrandLogoImage
        {
            get
            {
				return  Resources.Img_BrandLogo_AboutBox;
            }
        }

        /// <summary>
        /// The Copyright message to show in the Splash Screen.
        /// </summary>
        public string Copyright
        {
            get
            {
                return Resources.DT_CopyRight1;
            }
        }

        /// <summary>
        /// Another Copyright message to show in the Splash Screen.
        /// </summary>
        public string Copyright2
        {
            get
            {
                // Always empty.
                return string.Empty;
            }
        }

        /// <summary>
        /// Message string to show in the splash screen
        /// </summary>
        public string Slogan
        {
            get
            {
                return Resources.DT_ApplicationSlogan;
            }

        }

        /// <summary>
        /// Color to use as the colored panel's background.
        /// </summary>
        public Color SplashBackground
        {
            get
            {
                // Opaque colour: alpha defaults to 255 when only red, green and blue are given.
                return Color.FromArgb(0, 149, 48);
            }
        }

        /// <summary>
        /// Color to be used for titles on the splash screen.
        /// </summary>
        public Color TitleForegroundColor
        {
            get
            {
                // Titles and body text are both white on the coloured panel.
                return Color.White;
            }
        }

        /// <summary>
        /// Color to be used for all text on the splash screen except titles.
        /// </summary>
        public Color TextForegroundColor
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// The image to use as the splash screen's primary logo. This is displayed in the top left corner.
        /// </summary>
        public Image SplashBrandLogoImage
        {
            get
            {
				return Resources.Img_BrandLogo_Splash;
            }
        }

        #endregion       
    }
}
