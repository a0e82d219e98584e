using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.DirectX;

namespace Roomba_Simulator
{
    /// <summary>
    /// Handles the loading and unzipping of environment
    /// files, which describe the environment the robot
    /// will run around in.
    /// </summary>
    static class EnvironmentLoader
    {
        /// <summary>
        /// The path to the current environment.
        /// </summary>
        private static string currentEnvironmentPath;
        /// <summary>
        /// Loads an environment XML file from the specified environment zip file.
        /// </summary>
        /// <param name="ZipPath">The path to the environment zip file.</param>
        public static void LoadEnvironmentXML( string ZipPath )
        {
            //Get the path to the current executing assembly
            string CurrentDirectory = System.Reflection.Assembly.GetExecutingAssembly().Location;
            //Remove the file name
            CurrentDirectory = Path.GetDirectoryName( CurrentDirectory );
            //Set the environment path
            string EnvironmentPath = Path.Combine( CurrentDirectory, "CurrentEnvironment" ) + Path.DirectorySeparatorChar;

            //Unzip the environment files into the current environment folder
            UnZipFiles( ZipPath, EnvironmentPath );

            // This is recorded only after the unzip returns, so a failed extraction leaves the
            // previous directory in place.
            currentEnvironmentPath = EnvironmentPath;

            XmlTextReader EnvironmentReader = new XmlTextReader( EnvironmentPath + "environment.xml" );
            //reset the obstacle list and scene objects.
            if ( Environment.Obstacles != null )
            {
                // The list is cleared only when it exists; otherwise obstacles from the previous
                // environment would stay alongside the new ones.
                Environment.Obstacles.Clear();
            }
            Graphics.SceneObjects.Clear();
            //Read the xml file, closing it also when an attribute can't be parsed
            using ( EnvironmentReader )
            while ( EnvironmentReader.Read() )
            {
                //If its an element (not EOF, text, comments, etc)
                if ( EnvironmentReader.NodeType == XmlNodeType.Element )
                {
                    // Elements are handled in the order they appear in the file, and obstacles are
                    // offset by the floor size known at the moment they are read.
                    switch ( EnvironmentReader.Name )
                    {
                        //if we hit the environment element
                        case "environment":
                            //Create the environment with the correct dimensions and image
                            float envWidth = float.Parse( EnvironmentReader.GetAttribute( "width" ) );
                            // Numbers are parsed with the current culture, matching the plain
                            // ToString calls that write them on save. A missing attribute makes
                            // Parse throw, which ends the load and closes the reader.
                            float envHeight = float.Parse( EnvironmentReader.GetAttribute( "height" ) );
                            string envName = EnvironmentReader.GetAttribute( "name" );
                            string envImageFile = EnvironmentReader.GetAttribute( "image" );
                            // Image and mesh file names are relative to the extracted environment
                            // folder.
                            Environment.InitializeEnvironment( EnvironmentPath + envImageFile, envWidth, envHeight );
                            GUIHandler.SetWindowTitle( envName );
                            GUIHandler.SetDefaultRobotStartingPositionMaximums( envWidth, envHeight );
                            break;
                        //Else if its the walls element
                        case "walls":
                            //make each wall required true or false
                            if ( EnvironmentReader.GetAttribute( "left" ).Equals( "yes" ) )
                            {
                                // Only the exact lowercase value "yes" adds a wall. Each of the
                                // four attributes has to be present, because a null from
                                // GetAttribute cannot be compared.
                                Environment.AddWall( Environment.Walls.Left );
                            }
                            if ( EnvironmentReader.GetAttribute( "top" ).Equals( "yes" ) )
                            {
                                Environment.AddWall( Environment.Walls.Top );
                            }
                            if ( EnvironmentReader.GetAttribute( "right" ).Equals( "yes" ) )
                            {
                                Environment.AddWall( Environment.Walls.Right );
                            }
                            if ( EnvironmentReader.GetAttribute( "bottom" ).Equals( "yes" ) )
                            {
                                Environment.AddWall( Environment.Walls.Bottom );
                            }
                            break;
                        //else if its the rectangle element
                        case "rectangle":
                            //create a rectangle with the given attributes
                            float x = float.Parse( EnvironmentReader.GetAttribute( "x" ) );
                            float y = float.Parse( EnvironmentReader.GetAttribute( "y" ) );
                            float width = float.Parse( EnvironmentReader.GetAttribute( "width" ) );
                            float height = float.Parse( EnvironmentReader.GetAttribute( "height" ) );
                            // The file stores degrees, so 90 becomes about 1.5708 radians.
                            float rotationAngle = ( float )( double.Parse( EnvironmentReader.GetAttribute( "rotation" ) ) * ( Math.PI / 180 ) );
                            Color rectangleColor = ParseHexColor( EnvironmentReader.GetAttribute( "color" ) );
                            // The file's origin is the top-left corner with y growing downward;
                            // this moves it to the floor's centre with y pointing up. On a 10 x 8
                            // floor, x = 2, y = 1 becomes (-3, 3).
                            Rectangle3D rect = new Rectangle3D( x - Environment.Floor.Width / 2, ( Environment.Floor.Height / 2 ) - y, width, height, rotationAngle );
                            rect.SetMaterialColor( rectangleColor );
                            Environment.Obstacles.Add( rect );
                            Graphics.SceneObjects.Add( rect );
                            break;
                        //else if its the circle element
                        case "circle":
                            //create a circle with the given attributes
                            float circleX = float.Parse( EnvironmentReader.GetAttribute( "x" ) );
                            float circleY = float.Parse( EnvironmentReader.GetAttribute( "y" ) );
                            float radius = float.Parse( EnvironmentReader.GetAttribute( "radius" ) );
                            Color circleColor = ParseHexColor( EnvironmentReader.GetAttribute( "color" ) );
                            Cylinder3D cylinder = new Cylinder3D( circleX - Environment.Floor.Width / 2, ( Environment.Floor.Height / 2 ) - circleY, radius );
                            cylinder.SetMaterialColor( circleColor );
                            Environment.Obstacles.Add( cylinder );
                            Graphics.SceneObjects.Add( cylinder );

                            break;
                        //else if its the robot element
                        case "robot":
                            //set the robot's position and orientation
                            float robotX = float.Parse( EnvironmentReader.GetAttribute( "x" ) );
                            float robotY = float.Parse( EnvironmentReader.GetAttribute( "y" ) );
                            float robotRotation = float.Parse( EnvironmentReader.GetAttribute( "rotation" ) ) ;
                            // The starting orientation is recorded in degrees, so this call has to
                            // stay before the conversion below.
                            GUIHandler.SetDefaultRobotStartingOrientation( robotX, robotY, robotRotation );

                            //Convert to radians
                            robotRotation *= (float)(Math.PI/180.0f);

                            Environment.SetRobotPosition( new Vector2( robotX, robotY ) );
                            Environment.SetRobotRotation( robotRotation );
                            Environment.Robot.Color = Properties.Settings.Default.RobotColor;

                            break;
                        //else if its a mesh model
                        case "model":
                            float meshX = float.Parse( EnvironmentReader.GetAttribute( "x" ) );
                            float meshY = float.Parse( EnvironmentReader.GetAttribute( "y" ) );
                            float meshRotation = float.Parse( EnvironmentReader.GetAttribute( "rotation" ) );
                            //convert to radians
                            meshRotation *= (float)(Math.PI/180.0f);
                            float meshScale = float.Parse( EnvironmentReader.GetAttribute( "scale" ) );
                            string meshFile = EnvironmentReader.GetAttribute( "file" );

                            MeshObject mesh = new MeshObject( EnvironmentPath + meshFile, meshRotation );

                            //set the proper translation, rotation, and scale for a mesh to render properly
                            mesh.SetTranslation( meshX - Environment.EnvironmentFloor.Width / 2, 0, ( Environment.EnvironmentFloor.Height / 2 ) - meshY );
                            mesh.SetRotation( new Vector3( 0, 1, 0 ), meshRotation );
                            mesh.SetScale( meshScale, meshScale, meshScale );

                            //add the mesh to the list of clideable scene objects and the renderable objects
                            Environment.Obstacles.Add( mesh );
                            Graphics.SceneObjects.Add( mesh );
                            break;
                    }

                }
            }
            EnvironmentReader.Close();
        }


        /// <summary>
        /// Parses a hex color coded in this style: 00123F00 ( alpha then r then g then b ) e.g. #FFFF0000
        /// </summary>
        /// <param name="ColorString">The hex color string</param>
        /// <returns>The parsed color</returns>
        private static Color ParseHexColor( string ColorString )
        {
            //in the note, A r g b
            int r = int.Parse( ColorString.Substring( 2, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
            // The string is AARRGGBB with no leading '#', so "FFFF0000" gives alpha 255, red 255,
            // green 0, blue 0. Fewer than eight characters makes Substring throw.
            int g = int.Parse( ColorString.Substring( 4, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
            int b = int.Parse( ColorString.Substring( 6, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
            //for alpha -> we convert to transparency later (in render/updatematrices)
            int alpha = int.Parse( ColorString.Substring( 0, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
            //and create the color object
            return Color.FromArgb( alpha, r, g, b );
        }

        /// <summary>
        /// Gets the path to the current environment's directory.
        /// </summary>
        /// <returns>The path to the current environment's directory.</returns>
        public static string GetCurrentEnvironmentDirectory()
        {
            // This is null until LoadEnvironmentXML has run, and it ends with a directory
            // separator.
            return currentEnvironmentPath;
        } 

        /// <summary>
        /// Unzips a zip file.
        /// </summary>
        /// <param name="zipPathAndFile">The path to the zip file to unzip.</param>
        /// <param name="outputFolder">Where to place the unzipped contents.</param>
        private static void UnZipFiles( string zipPathAndFile, string outputFolder )
        {
            // The output folder has to end with a separator, since entry names are appended to it
            // directly.
            var s = new ZipInputStream( File.OpenRead( zipPathAndFile ) );

            ZipEntry theEntry;
            using ( s ) //closes the zip also when reading it fails
            while ( ( theEntry = s.GetNextEntry() ) != null )
            {
                // An empty file name marks a directory entry, which is skipped; subfolders are
                // still recreated from theEntry.Name below.
                string fileName = Path.GetFileName( theEntry.Name );

                //create directory
                if ( outputFolder != "" )
                {
                    // CreateDirectory does nothing when the folder already exists, so repeating it
                    // for every entry changes nothing.
                    Directory.CreateDirectory( outputFolder );
                }

                // Any entry whose name contains ".ini" anywhere is left out.
                if ( fileName != String.Empty && theEntry.Name.IndexOf( ".ini" ) < 0 )
                {
                    string fullPath = outputFolder + theEntry.Name;
                    // This drops a space that follows a backslash, so "dir\ file.bmp" becomes
                    // "dir\file.bmp".
                    fullPath = fullPath.Replace( "\\ ", "\\" );
                    //only extract entries that stay within the output folder
                    if ( !IsInsideFolder( fullPath, outputFolder ) )
                    {
                        // Entries that would resolve outside the output folder, such as names
                        // climbing out with "..", are skipped rather than written.
                        continue;
                    }
                    string fullDirPath = Path.GetDirectoryName( fullPath );
                    if ( !Directory.Exists( fullDirPath ) )
                    {
                        Directory.CreateDirectory( fullDirPath );
                    }

                    FileStream streamWriter = File.Create( fullPath );

                    int size = 2048;
                    var data = new byte[2048];
                    using ( streamWriter )
                    while ( true )
                    {
                        // Read returns 0 at the end of the current entry, not of the archive. A
                        // 5000-byte entry is written as 2048, 2048 and 904 bytes.
                        size = s.Read( data, 0, data.Length );
                        if ( size > 0 )
                        {
                            streamWriter.Write( data, 0, size );
                        } else
                        {
                            break;
                        }
                    }
                    streamWriter.Close();
                }
            }
            s.Close();

        }

        /// <summary>
        /// Checks whether a path resolves to a location inside the given folder.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <param name="folder">The folder the path has to stay in.</param>
        /// <returns>True if the path lies inside the folder.</returns>
        private static bool IsInsideFolder( string path, string folder )
        {
            // An empty folder stands for the current directory.
            string basePath = Path.GetFullPath( folder == "" ? "." : folder );
            // The trailing separator stops a sibling with the same prefix from matching: with base
            // "C:\env\", "C:\envX\a" is rejected.
            if ( !basePath.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves ".." first, so "C:\env\..\x" is compared as "C:\x". Case is
            // ignored, as it is in Windows paths.
            return Path.GetFullPath( path ).StartsWith( basePath, StringComparison.OrdinalIgnoreCase );
        }







        //Everything after this point is for loading and saving environments in the
        // environment editor
        private static string environmentLocation = "\\resources\\environments";
        /// <summary>
        /// Opens an .ens zip or an already extracted folder into the editor control, staging it in
        /// EnvironmentEditor under resources\environments next to the executable.
        /// </summary>
        public static void LoadEnvironmentForEditor( string ZipPath )
        {
            string AppDirectory = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Cutting at the last backslash leaves the executable's folder.
            AppDirectory = AppDirectory.Substring( 0, AppDirectory.LastIndexOf( "\\" ) );
            string newEnvironmentName = ZipPath.Substring( ZipPath.LastIndexOf( "\\" ) );

            string UnzipPath = AppDirectory + environmentLocation + "\\EnvironmentEditor";

            //Create environment directory
            if ( !Directory.Exists( UnzipPath ) )
            {
                Directory.CreateDirectory( UnzipPath );
            }
            //Extract the bitmap and xml and put it in the UnzipPath location above
            //if ZipPath is a folder and it opens that instead of making a zip out of it
            if ( Directory.Exists( ZipPath ) )
            {
                DirectoryInfo dir = new DirectoryInfo( ZipPath );
                //Create environment directory
                if ( !Directory.Exists( UnzipPath ) )
                {
                    Directory.CreateDirectory( UnzipPath );
                }
                //Copy each file in the directory to the editor folder
                foreach ( FileInfo fi in dir.GetFiles() )
                {
                    // Only the folder's top-level files are copied, overwriting files of the same
                    // name.
                    fi.CopyTo( UnzipPath + "\\" + fi.Name, true );
                }
            }
            else
            {//else if it has the zip, fast unzip
                // The trailing separator is needed because UnZipFiles appends entry names
                // directly.
                UnZipFiles( ZipPath, UnzipPath + "\\" );
                newEnvironmentName = newEnvironmentName.Substring( 0, newEnvironmentName.LastIndexOf( "." ) );
            }
            //Now load into window visually
            UnzipPath = UnzipPath + "\\";
            XmlTextReader EnvironmentReader = new XmlTextReader( UnzipPath + "environment.xml" );

            //clear the canvas if we have more than one environment open (editor)
            if ( MainWindow.envWin.envWindow1.obstacles.Count > 0 )
            {
                // Clearing first makes a second load replace the canvas contents rather than add
                // to them.
                MainWindow.envWin.envWindow1.obstacles.Clear();
            }
            //Main xml reading loop, closing the file also when an attribute can't be parsed
            using ( EnvironmentReader )
            while ( EnvironmentReader.Read() )
            {
                //If its an element
                if ( EnvironmentReader.NodeType == XmlNodeType.Element )
                {
                    switch ( EnvironmentReader.Name )
                    {
                        //if we hit the environment element
                        case "environment":
                            //Set the size of the environment
                            double envWidth = double.Parse( EnvironmentReader.GetAttribute( "width" ) );
                            double envHeight = double.Parse( EnvironmentReader.GetAttribute( "height" ) );
                            MainWindow.envWin.envWindow1.setEnvironmentDimensions( envWidth, envHeight );
                            //get the environment name
                            string envName = EnvironmentReader.GetAttribute( "name" );
                            //get the full path to the image and load it into the environment canvas.
                            string envImageFile = UnzipPath + EnvironmentReader.GetAttribute( "image" );
                            MainWindow.envWin.envWindow1.initializeBackgroundImage( envImageFile );

                            break;
                        //if its the robot or the model element
                        // we just ignore it, because we dont support an editor of those.
                        case "robot":
                            // Robot and model elements are dropped here, so a save from the editor
                            // writes no models and a fixed robot position.
                            break;
                        case "model":
                            break;
                        //else if its the rectangle element
                        case "rectangle":
                            //create a rectangle with the given attributes
                            double x = double.Parse( EnvironmentReader.GetAttribute( "x" ) );
                            double y = double.Parse( EnvironmentReader.GetAttribute( "y" ) );
                            double width = double.Parse( EnvironmentReader.GetAttribute( "width" ) );
                            double height = double.Parse( EnvironmentReader.GetAttribute( "height" ) );
                            //Important: Get from degrees
                            double rotation = double.Parse( EnvironmentReader.GetAttribute( "rotation" ) ) * ( Math.PI / 180 );
                            Color rectangleColor = ParseHexColor( EnvironmentReader.GetAttribute( "color" ) );
                            //Render the rectangle in the environment editor
                            MainWindow.envWin.envWindow1.addRectangle( x,
                                                                       y,
                                                                       width,
                                                                       height,
                                                                       System.Windows.Media.Color.FromArgb( rectangleColor.A,
                                                                                                            rectangleColor.R,
                                                                                                            rectangleColor.G,
                                                                                                            rectangleColor.B ),
                                                                       rotation );

                            break;
                        //else if its the circle element
                        case "circle":
                            //create a circle with the given attributes
                            double circleX = double.Parse( EnvironmentReader.GetAttribute( "x" ) );
                            // Circles use the addRectangle overload that takes a radius. Saving
                            // tells them apart from rectangles by a nonzero RadiusX.
                            double circleY = double.Parse( EnvironmentReader.GetAttribute( "y" ) );
                            double radius = double.Parse( EnvironmentReader.GetAttribute( "radius" ) );
                            Color circleColor = ParseHexColor( EnvironmentReader.GetAttribute( "color" ) );
                            //Render the circle in the environment editor
                            MainWindow.envWin.envWindow1.addRectangle( circleX,
                                                                       circleY,
                                                                       radius,
                                                                       System.Windows.Media.Color.FromArgb( circleColor.A,
                                                                                                            circleColor.R,
                                                                                                            circleColor.G,
                                                                                                            circleColor.B ) );

                            break;
                        //else if its the walls element
                        case "walls":
                            //Set the current display for the environment editor
                            string[] wallInformation = new string[ 4 ];
                            wallInformation[ 0 ] = EnvironmentReader.GetAttribute( "top" );
                            wallInformation[ 1 ] = EnvironmentReader.GetAttribute( "bottom" );
                            wallInformation[ 2 ] = EnvironmentReader.GetAttribute( "left" );
                            wallInformation[ 3 ] = EnvironmentReader.GetAttribute( "right" );
                            // The array order is top, bottom, left, right, and the save routine
                            // reads getWalls in the same order.
                            MainWindow.envWin.envWindow1.setWalls( wallInformation );
                            break;
                    }

                }

            }
            EnvironmentReader.Close();
        }
        /// <summary>
        /// Saves the current environment (for the environment editor) given the zippath,
        /// 
        /// The zip path should end in .ens
        /// </summary>
        /// <param name="ZipPath">The path to zip to save the environment in.</param>
        public static void SaveEnvironmentForEditor( string ZipPath )
        {
            //first create the folder to render everything to.
            string xmlSaveFolder = ZipPath.Substring( 0, ZipPath.LastIndexOf( "." ) );

            //create the folder if we dont have it already
            if ( !Directory.Exists( xmlSaveFolder ) )
            {
                // The working folder is ZipPath without its extension, so "C:\envs\room.ens" gives
                // "C:\envs\room". ZipPath needs a '.', or Substring throws.
                Directory.CreateDirectory( xmlSaveFolder );
            }

            // The XML is written as ASCII.
            XmlTextWriter environmentWriter = new XmlTextWriter( xmlSaveFolder + "\\environment.xml",
                                                                 System.Text.Encoding.ASCII );

            //Write the start of the docoment
            environmentWriter.WriteStartDocument();
            //and the environment element
            environmentWriter.WriteStartElement( "environment" );
            double width = MainWindow.envWin.envWindow1.getEnvironmentWidth();
            //write the width and heigth of the environment
            environmentWriter.WriteAttributeString( "width", width.ToString() );
            environmentWriter.WriteAttributeString( "height", MainWindow.envWin.envWindow1.getEnvironmentHeight().ToString() );
            //and the name and image of the environment
            string environmentName = ZipPath.Substring( ZipPath.LastIndexOf( "\\" ) + 1 );
            // The name is the file name without its extension, "room" in the example above.
            environmentName = environmentName.Substring( 0, environmentName.LastIndexOf( "." ) );
            environmentWriter.WriteAttributeString( "name", environmentName );
            //the image will be placed in the same directory
            environmentWriter.WriteAttributeString( "image", "floor.bmp" );
            //and write the walls.
            environmentWriter.WriteStartElement( "walls" );
            //get what the user wants for their walls.
            string[] userWallInformation = MainWindow.envWin.envWindow1.getWalls();
            environmentWriter.WriteAttributeString( "top", userWallInformation[ 0 ] );
            environmentWriter.WriteAttributeString( "bottom", userWallInformation[ 1 ] );
            environmentWriter.WriteAttributeString( "left", userWallInformation[ 2 ] );
            environmentWriter.WriteAttributeString( "right", userWallInformation[ 3 ] );
            environmentWriter.WriteEndElement();
            environmentWriter.WriteStartElement( "obstacles" );
            //foreach rectangle on the canvas
            // add it to the xml file
            double widthRatio = width / MainWindow.envWin.envWindow1.getEditorCanvasWidth();
            // widthRatio turns canvas pixels into environment units and is applied to every
            // coordinate and size, y and height included. Width 10 on a 500-pixel canvas gives
            // 0.02, so a Margin.Left of 250 is stored as x = 5.
            foreach ( System.Windows.Shapes.Rectangle rect in MainWindow.envWin.envWindow1.obstacles )
            {
                //if its a rectangle
                if ( rect.RadiusX == 0 )
                {
                    environmentWriter.WriteStartElement( "rectangle" );
                    environmentWriter.WriteAttributeString( "x", ( rect.Margin.Left * widthRatio ).ToString() );
                    environmentWriter.WriteAttributeString( "y", ( rect.Margin.Top * widthRatio ).ToString() );
                    environmentWriter.WriteAttributeString( "width", ( rect.Width * widthRatio ).ToString() );
                    environmentWriter.WriteAttributeString( "height", ( rect.Height * widthRatio ).ToString() );
                    // A solid brush prints as "#AARRGGBB"; dropping the '#' gives the form
                    // ParseHexColor reads.
                    environmentWriter.WriteAttributeString( "color", rect.Fill.ToString().Substring( 1 ) );
                    //we always have a rotation transform
                    double degRotation = ( ( System.Windows.Media.RotateTransform )( rect.RenderTransform ) ).Angle;
                    // The cast needs every rectangle to carry a RotateTransform. Its Angle is in
                    // degrees, which is what both loaders read.
                    environmentWriter.WriteAttributeString( "rotation", degRotation.ToString() );
                    environmentWriter.WriteEndElement();
                }
                else //else its a circle
                {
                    environmentWriter.WriteStartElement( "circle" );
                    environmentWriter.WriteAttributeString( "x", ( rect.Margin.Left * widthRatio ).ToString() );
                    environmentWriter.WriteAttributeString( "y", ( rect.Margin.Top * widthRatio ).ToString() );
                    // x and y are the bounding box's Margin, and the radius is half the width, so
                    // 50 pixels at 0.02 gives 0.5.
                    environmentWriter.WriteAttributeString( "radius", ( ( ( rect.Width / 2 ) * widthRatio ).ToString() ) );
                    environmentWriter.WriteAttributeString( "color", rect.Fill.ToString().Substring( 1 ) );
                    environmentWriter.WriteEndElement();
                }

            }
            //close the obstacles element
            environmentWriter.WriteEndElement();
            // The robot is always written at (1, 1) with rotation 0.
            environmentWriter.WriteStartElement( "robot" );
            environmentWriter.WriteAttributeString( "x", "1" );
            environmentWriter.WriteAttributeString( "y", "1" );
            environmentWriter.WriteAttributeString( "rotation", "0" );
            environmentWriter.WriteEndElement();
            //close the environment element
            environmentWriter.WriteEndElement();
            environmentWriter.WriteEndDocument();
            // Closing flushes the XML, which has to happen before the folder is zipped.
            environmentWriter.Close();

            //save the environment image we made
            string fileName = ( xmlSaveFolder + "\\floor.bmp" );
            // The image is saved as floor.bmp to match the image attribute written above.
            MainWindow.envWin.envWindow1.saveBackgroundImageToFile( fileName );





            // With recursion off and an empty filter, the zip takes only the working folder's
            // top-level files. The folder is deleted afterwards, so zipping has to come first.
            FastZip z = new FastZip();
            //Make the new zip file with the non full path name
            //Then remove the files from xml
            z.CreateZip( ZipPath.Substring( ZipPath.LastIndexOf( "\\" ) + 1 ), xmlSaveFolder, false, "" );
            //Get rid of folder
            Directory.Delete( xmlSaveFolder, true );
        }
    }

}
