using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.IO;
using System.Windows.Markup;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Class to manage images
    /// </summary>
    public static class CIconManager
    {
        #region static member variables
        /// <summary>
        /// The registered module image loaders
        /// </summary>
        private static SortedList<int, CImageLoaderInfo> m_imageLoaders = new SortedList<int,CImageLoaderInfo>();

        /// <summary>
        /// The image cache allows users to quickly retrieve a previously loaded image
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, ImageSource> m_imageCacheDict;
        #endregion

        #region static constructor
        /// <summary>
        /// Static constructor responsible for initializing the image loaders
        /// </summary>
        static CIconManager()
        {
            // add default image loaders
            m_imageLoaders.Add(5, new CImageLoaderInfo(".xaml", loadXamlImage));
            // Lower keys are tried first, so a "_32.ico" file wins over a plain ".ico" of the same
            // base name.
            m_imageLoaders.Add(100, new CImageLoaderInfo("_32.ico", loadBitmapImage));
            m_imageLoaders.Add(110, new CImageLoaderInfo(".ico", loadBitmapImage));
            m_imageLoaders.Add(120, new CImageLoaderInfo(".png", loadBitmapImage));
            m_imageLoaders.Add(130, new CImageLoaderInfo(".bmp", loadBitmapImage));
            m_imageLoaders.Add(140, new CImageLoaderInfo(".jpg", loadBitmapImage));
            m_imageLoaders.Add(150, new CImageLoaderInfo(".gif", loadBitmapImage));
        }
        #endregion

        #region image loader class
        /// <summary>
        /// Private class used to create templates for all possible image loaders
        /// </summary>
        private class CImageLoaderInfo
        {
            /// <summary>
            /// specify the extension
            /// </summary>
            private string m_strExtention;

            /// <summary>
            /// The loader delegate
            /// </summary>
            private imageLoaderDelegate m_delegate;

            /// <summary>
            /// Constructor that accepts the extention and delegate functions
            /// </summary>
            public CImageLoaderInfo(string a_strExtention, imageLoaderDelegate a_delegate)
            {
                // set extention and delegate function
                m_strExtention = a_strExtention;
                // A loader delegate receives the full path with the extension already appended.
                m_delegate = a_delegate;
            }

            /// <summary>
            /// Checks (path without extension) to see if image can be loaded by this loader
            /// </summary>
            public bool isFitting(string a_strPathWithoutExtension)
            {
                // Matches on file existence only; the name's own extension is never consulted.
                return File.Exists(a_strPathWithoutExtension + m_strExtention);
            }

            /// <summary>
            /// Loads an image
            /// </summary>
            public ImageSource loadImage(string a_strPathWithoutExtension)
            {
                // The file is passed to the delegate without checking its existence again.
                return m_delegate.Invoke(a_strPathWithoutExtension + m_strExtention);
            }
        }
        #endregion

        #region public members
        /// <summary>
        /// Registers an additional image loader allowing users to extend existing image loading capabilties
        /// </summary>
        public static void registerImageLoader(int a_nPriority, imageLoaderDelegate a_loaderCallback, string a_strExtention)
        {
            // add new image loader
            m_imageLoaders.Add(a_nPriority, new CImageLoaderInfo(a_strExtention, a_loaderCallback));
        }

        /// <summary>
        /// Loads the image contained in the named directory
        /// </summary>
        public static ImageSource getImage(string a_strFileName, string a_strDirectory)
        {
            // This overload throws when no loader finds the file, although getImage catches that
            // and shows it in the handled exception dialog.
            return getImage(a_strFileName, a_strDirectory, true);
        }

        /// <summary>
        /// Loads the image contained in the named directory 
        /// </summary>
        public static ImageSource getImage(string a_strFileName, string a_strDirectory, bool a_bThrowsException)
        {
            // check if file is specified
            if (string.IsNullOrEmpty(a_strFileName))
                return null;

            // check if there is an image cache
            if (m_imageCacheDict == null)
            {
                // init image cache
                m_imageCacheDict = new Dictionary<string, ImageSource>();
            }

            // make an absolute path out of the directory and the file
            a_strDirectory = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(a_strDirectory, a_strFileName)));
            // The full path is the cache key, so equal names in different directories have
            // separate entries.
            a_strFileName = Path.Combine(a_strDirectory, Path.GetFileName(a_strFileName));

            // test if file is in cache and if information is correct
            if (m_imageCacheDict.ContainsKey(a_strFileName.ToLowerInvariant()) && m_imageCacheDict[a_strFileName.ToLowerInvariant()] == null)
            {
                // Names that failed before are remembered as null and are not retried.
                return null;
            }

            // check if element was not already cached
            if (m_imageCacheDict.ContainsKey(a_strFileName.ToLowerInvariant()) == false || m_imageCacheDict[a_strFileName.ToLowerInvariant()].CheckAccess() == false)
            {
                // A cached image with no access from this thread is loaded again; the Add below
                // then finds the key already taken, and the catch reports that.
                try
                {
                    // remove file extention
                    string l_strPathWithoutExtension = Path.GetFileNameWithoutExtension(a_strFileName);
                    
                    // build full path
                    l_strPathWithoutExtension = Path.Combine(a_strDirectory, l_strPathWithoutExtension);

                    // try all image loaders
                    foreach (KeyValuePair<int, CImageLoaderInfo> l_pair in m_imageLoaders)
                    {
                        // check if image loader can load the image
                        if (l_pair.Value.isFitting(l_strPathWithoutExtension) == true)
                        {
                            // load image
                            ImageSource l_img = l_pair.Value.loadImage(l_strPathWithoutExtension);
                            // Keys are lower-cased, so "Open.PNG" and "open.png" share one entry.
                            m_imageCacheDict.Add(a_strFileName.ToLowerInvariant(), l_img);

                            // exit function
                            return l_img;
                        }
                    }

                    // exit function with failure
                    if (a_bThrowsException == true)
                        throw new FileNotFoundException(l_strPathWithoutExtension + ".*");
                    else
                    {
                        // add to image cache
                        m_imageCacheDict.Add(a_strFileName.ToLowerInvariant(), null);

                        // exit function
                        return null;
                    }
                }
                catch (Exception l_exception)
                {
                    // show handled exception
                    CHandledExceptionDlg.show(l_exception);
                    // Failures are cached as null; if the failed Add came from an existing key,
                    // this second Add throws out of the method.
                    m_imageCacheDict.Add(a_strFileName.ToLowerInvariant(), null);

                    // exit function
                    return null;
                }
            }
            // element was already cached
            else
            {
                return m_imageCacheDict[a_strFileName.ToLowerInvariant()];
            }
        }

        /// <summary>
        /// The loader delegate is responsible for loading images of a certain file type
        /// </summary>
        public delegate ImageSource imageLoaderDelegate(string a_strFullPath);
        #endregion

        #region image loader member functions
        /// <summary>
        /// This function loads the xaml file executes the xaml file
        /// </summary>
        private static ImageSource loadXamlImage(string a_strFullPath)
        {
            // Remains null unless the parsed content is a ResourceDictionary that holds an
            // ImageSource.
            ImageSource l_img = null;

            // load the xaml image
            using (StreamReader l_reader = new StreamReader(a_strFullPath))
            {
                // replace xaml content
                string l_strXamlContent = l_reader.ReadToEnd()
                    .Replace("DrawingBrush", "DrawingImage")
                    .Replace("Stretch=\"Uniform\"", "");

                // parse root directory
                string l_strRootDirectory = Path.GetDirectoryName(a_strFullPath);

                // check if directory does not end with a slash
                if (l_strRootDirectory.EndsWith(new string(Path.DirectorySeparatorChar, 1)) == false)
                    l_strRootDirectory = l_strRootDirectory + Path.DirectorySeparatorChar.ToString();

                // parse xaml file
                object l_parsedContent = XamlReader.Parse(l_strXamlContent
                    .Replace("ImageSource=\"", "ImageSource=\"" + l_strRootDirectory));

                // check if dictionary
                if (l_parsedContent is ResourceDictionary)
                {
                    // The first ImageSource in the dictionary, in enumeration order, is used and
                    // any others are ignored.
                    foreach (object l_child in (l_parsedContent as ResourceDictionary).Values)
                    {
                        // The text replacements above turn DrawingBrush entries into DrawingImage,
                        // which is an ImageSource that this check accepts.
                        l_img = l_child as ImageSource;
                        // Relative ImageSource paths were prefixed with the file's directory, for
                        // example "a.png" in C:\img becomes "C:\img\a.png".
                        if (l_img != null)
                            break;
                    }
                }
            }

            // check if image was found
            if (l_img == null)
                throw new FileFormatException("Invalid xaml file content for an image.");

            // load image
            return l_img;
        }

        /// <summary>
        /// Loading function to load a normal image
        /// </summary>
        private static ImageSource loadBitmapImage(string a_strFullPath)
        {
            // read stream
            FileStream l_stream = File.OpenRead(a_strFullPath);
            // The stream is never closed here; with default caching the bitmap decodes when it
            // needs to and keeps the stream as its source.
            BitmapImage l_img = new BitmapImage();

            // initialize source
            l_img.BeginInit();
            l_img.StreamSource = l_stream;
            // Decoding errors surface here or later, and getImage catches them only when they
            // happen inside it.
            l_img.EndInit();

            // return result
            return l_img;
        }
        #endregion
    }
}
