using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;

/// <summary>
/// This is for platform specific code of any kind.
/// Please keep all the specific codes relating to any Android system only.
/// </summary>
public class EvmevanUtils
{
    private static string m_internalPersistentDataPath = null;

    /// <summary>
    /// Determines if this directory is writable.
    /// </summary>
    /// <returns><c>true</c> if is directory writable the specified path; otherwise, <c>false</c>.</returns>
    public static bool IsDirectoryWritable(string path)
    {
        // Writability is tested by creating and deleting a random file. A missing directory or any
        // IO exception gives false.
        try
        {
            if( Directory.Exists( path ) )
            {
                string file = Path.Combine( path, Path.GetRandomFileName() );
                using( File.Create( file, 1 ) )
                {
                }
                File.Delete( file );

                return true;
            }
			
            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the persistent data path.
    /// Final path is the multiple array of variable 'components'.
    /// </summary>
    /// <returns>The persistent data path.</returns>
    /// <param name="components">Components.</param>
    private static string GetPersistentDataPath( params string[] components )
    {
        try
        {
            // The path is built from the root. For example, ("data", "data", "pkg", "files")
            // becomes "/data/data/pkg/files".
            string path = Path.DirectorySeparatorChar
                             + string.Join( "" + Path.DirectorySeparatorChar, components );
			
            // Only the last directory may be created. If its parent is missing, the result is
            // null.
            if( !Directory.GetParent( path ).Exists )
            {
                //directory does not exist, return null
                return null;
            }

            if( !Directory.Exists( path ) )
            {
                Debug.Log( "creating directory: " + path );
                Directory.CreateDirectory( path );
            }

            if( !IsDirectoryWritable( path ) )
            {
                Debug.LogWarning( "persistent data path not writable: " + path );
                return null;
            }

            //return valid path if all good
            return path;
        }
        catch( System.Exception e )
        {
            Debug.LogException( e );
            return null;
        }
    }

    /// <summary>
    /// get persistent data path
    /// </summary>
    /// <value>The persistent data path internal.</value>
    public static string persistentDataPathInternal
    {
        get
        {
            // The result is cached. A null result is not cached, so every later access retries all
            // three paths.
            if (string.IsNullOrEmpty(m_internalPersistentDataPath))
            {
                // The candidates are tried in order: Unity's persistentDataPath, then external
                // storage, then internal app storage.
                m_internalPersistentDataPath = Application.persistentDataPath;

                // check for path accessibility
                if (!IsDirectoryWritable(m_internalPersistentDataPath))
                {
                    // try fallback path /storage/emulated/0/Android/data/[package]/files
                    m_internalPersistentDataPath = GetPersistentDataPath("storage", "emulated",
                        "0", "Android", "data", Application.bundleIdentifier, "files");
                }

                // alternative path /data/data/[package]/files
                if (string.IsNullOrEmpty(m_internalPersistentDataPath))
                {
                    m_internalPersistentDataPath = GetPersistentDataPath("data", "data",
                        Application.bundleIdentifier, "files");
                }
            }
            return m_internalPersistentDataPath;
        }
    }

    /// <summary>
    /// Appends the persistent path.
    /// </summary>
    /// <returns>The persistent path.</returns>
    /// <param name="_fileName">File name.</param>
    /// <param name="_fileType">File type.</param>
    public static string appendPersistentPath( string _fileName, string _fileType)
    {
        // For example, ("save", "dat") gives "<persistent path>/save.dat".
        return string.Format("{0}/{1}.{2}", persistentDataPathInternal, _fileName, _fileType);
    }

    /// <summary>
    /// Saves to file.
    /// </summary>
    /// <param name="filename">Filename.</param>
    /// <param name="data">Data.</param>
    public static void SaveToFile(string filename, byte[] data)
    {
        // The byte and text overloads use different extensions (.dat and .txt). Files with the
        // same name therefore do not overwrite each other.
        if (string.IsNullOrEmpty(filename))
        {
            throw new System.ArgumentNullException("filename");
        }

        File.WriteAllBytes(appendPersistentPath(filename, "dat"), data);
    }

    /// <summary>
    /// Reads from file.
    /// </summary>
    /// <returns><c>true</c>, if from file was read, <c>false</c> otherwise.</returns>
    /// <param name="filename">Filename.</param>
    /// <param name="data">Data.</param>
    public static bool ReadFromFile(string filename, out byte[] data)
    {
        data = null;
        if (string.IsNullOrEmpty(filename))
        {
            return false;
        }

        var filePath = appendPersistentPath(filename, "dat");

        if (File.Exists(filePath))
        {
            data = File.ReadAllBytes(filePath);
        }

        return true;
    }

    /// <summary>
    /// Saves to file.
    /// </summary>
    /// <param name="filename">Filename.</param>
    /// <param name="data">Data.</param>
    public static void SaveToFile(string filename, string data)
    {
        if (string.IsNullOrEmpty(filename))
        {
            throw new System.ArgumentNullException("filename");
        }

        File.WriteAllText(appendPersistentPath(filename, "txt"), data);
    }

    /// <summary>
    /// Reads from file.
    /// </summary>
    /// <returns><c>true</c>, if from file was read, <c>false</c> otherwise.</returns>
    /// <param name="filename">Filename.</param>
    /// <param name="data">Data.</param>
    public static bool ReadFromFile(string filename, out string data)
    {
        data = string.Empty;
        if (string.IsNullOrEmpty(filename))
        {
            return false;
        }

        var filePath = appendPersistentPath(filename, "txt");

        if (File.Exists(filePath))
        {
            data = File.ReadAllText(filePath);
        }

        return true;
    }

    /// <summary>
    /// Gets the md 5 hash.
    /// </summary>
    /// <returns>The md 5 hash.</returns>
    /// <param name="input">Input.</param>
    public static string getMd5Hash(string input)
    {
        // Create a new instance of the MD5CryptoServiceProvider object.
        MD5 md5Hasher = new MD5CryptoServiceProvider();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // An MD5 digest is 16 bytes, giving 32 lowercase hex characters.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    /// <summary>
    /// Make64 the specified _str.
    /// </summary>
    /// <returns>The make64.</returns>
    /// <param name="_str">_STR.</param>
    public static string make64(string _str)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_str);
        return System.Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Get64 the specified temp.
    /// </summary>
    /// <returns>The get64.</returns>
    /// <param name="temp">Temp.</param>
    public static string get64(string temp)
    {
        // Input that is not valid Base64 throws FormatException.
        byte[] bytes = System.Convert.FromBase64String(temp);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Gets the bytes.
    /// </summary>
    /// <returns>The bytes.</returns>
    /// <param name="str">String.</param>
    public static byte[] GetBytes(string str)
    {
        // This is a raw copy of the UTF-16 code units, 2 bytes per char. For example, "ab" gives 4
        // bytes.
        var bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    /// <summary>
    /// Gets the string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="bytes">Bytes.</param>
    public static string GetString(byte[] bytes)
    {
        try
        {
            // An odd byte count does not fit the char buffer. For example, 5 bytes gives 2 chars
            // (4 bytes), so the copy throws and the method returns null.
            var chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
        catch
        {
            Debug.Log("error in GetString");
            return null;
        }
    }

	/// <summary>
	/// 앱 종료
	/// </summary>
	public static void QuitApplication()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// The task is moved to the back before the activity is finished.
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// 뒤로 가기 메시지 보냄.
			currentActivity.Call<bool>("moveTaskToBack", true);
			// activity 종료
			currentActivity.Call("finish");
		}		
	}
}
