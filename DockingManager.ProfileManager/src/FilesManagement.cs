/*
 * Stores the profile list in a file encrypted with DES and written by DataContractSerializer, and
 * keeps a backup copy at the same path plus "_tmp". Saving writes the backup first and then
 * replaces the main file with a copy of it. Loading falls back to that backup when the main file
 * is missing or fails to decrypt. LoadDataFromFile and SaveData share one lock, so within the
 * process a read and a write never overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace DockingManager.ProfileManager
{
    internal static class FilesManagement
    {
        /// <summary>
        /// Only LoadDataFromFile and SaveData take this lock; EncryptAndSerialize and
        /// DecryptAndDeserialize take no lock of their own when called directly.
        /// </summary>
        private static readonly object LockObjectFiles = new object();
        private static readonly DESCryptoServiceProvider Provider = new DESCryptoServiceProvider();
        private static readonly byte[] RgbKey = Encoding.Unicode.GetBytes( "劔搄ࠬ驷" );
        private static readonly byte[] RgbIv = Encoding.Unicode.GetBytes( "链倂陙탦" );
        /// <summary>
        /// Each call builds a fresh transform from the shared provider, key and IV, so every stream
        /// gets its own transform and both directions use the same key and IV.
        /// </summary>
        private static readonly Func<ICryptoTransform> CryptoTransformerEncryptor = () => Provider.CreateEncryptor( RgbKey, RgbIv );
        private static readonly Func<ICryptoTransform> CryptTransformDecryptor = () => Provider.CreateDecryptor( RgbKey, RgbIv );


        internal static List<Profile> LoadDataFromFile( string filePath )
        {
            lock ( LockObjectFiles )
            {
                var profiles = new List<Profile>();

                // A null or blank path counts as missing, as does a path with no file behind it.
                bool fileExists = !string.IsNullOrWhiteSpace( filePath ) && File.Exists( filePath );

                if ( fileExists == false )
                {
                    // With no main file, the backup left by SaveData is copied into place and
                    // opened to all users; with neither file, an empty list is returned.
                    var backupFileName = GetBackupFileName( filePath );
                    if ( !string.IsNullOrWhiteSpace( backupFileName ) && File.Exists( backupFileName ) )
                    {
                        File.Copy( backupFileName, filePath, true );
                        GrantModifyToEveryone( filePath );
                    } else
                    {
                        return profiles;
                    }
                }

                profiles = DecryptAndDeserialize( filePath, CryptTransformDecryptor );
                return profiles;
            }
        }

        /// <summary>
        /// Lets every user's process write the shared profiles file. File ACLs are Windows-only: Mono has none, so there is nothing to grant.
        /// </summary>
        private static void GrantModifyToEveryone( string filePath )
        {
            try
            {
                var fileAccessControl = File.GetAccessControl( filePath );
                fileAccessControl.AddAccessRule( new FileSystemAccessRule( "Everyone", FileSystemRights.Modify, AccessControlType.Allow ) );
                File.SetAccessControl( filePath, fileAccessControl );
            }
            catch (PlatformNotSupportedException)
            {
            }
        }

        internal static string GetBackupFileName( string filepath )
        {
            // A plain suffix: "profiles.dat" becomes "profiles.dat_tmp" in the same directory.
            return filepath + "_tmp";
        }

        internal static void SaveData( List<Profile> profiles, string filepath )
        {
            lock ( LockObjectFiles )
            {
                // A null list means clear: the main file is deleted, and any backup is left as it
                // is.
                if ( profiles == null )
                {
                    if ( File.Exists( filepath ) )
                    {
                        // File.Delete refuses read-only files, so the attributes are reset first.
                        File.SetAttributes( filepath, FileAttributes.Normal );
                        File.Delete( filepath );
                    }

                    return;
                }

                var tempFilePath = GetBackupFileName( filepath );
                // The parent directory is created only when no backup exists, because an existing
                // backup shows the directory is already there.
                if ( File.Exists( tempFilePath ) )
                {
                    File.SetAttributes( tempFilePath, FileAttributes.Normal );
                    File.Delete( tempFilePath );
                } else
                {
                    var parentDirectory = Path.GetDirectoryName( tempFilePath );
                    if ( parentDirectory != null && !Directory.Exists( parentDirectory ) )
                    {
                        Directory.CreateDirectory( parentDirectory );
                    }
                }
                // The data is written to the backup path first, so if every attempt fails the
                // exception leaves the current main file untouched.
                EncryptAndSerialize( tempFilePath, profiles, CryptoTransformerEncryptor );

                if ( File.Exists( filepath ) )
                {
                    File.SetAttributes( filepath, FileAttributes.Normal );
                    File.Delete( filepath );
                }

                // Afterwards both files hold the same data, and the backup stays on disk for the
                // load path to recover from.
                File.Copy( tempFilePath, filepath );

                GrantModifyToEveryone( filepath );
            }
        }

        public static void EncryptAndSerialize(string filename, List<Profile> obj, Func<ICryptoTransform> cryptoTransform)
        {
            // The body runs at most 11 times, while attempts counts from 11 down to 1, with a 100
            // ms pause after each failure.
            int attempts = 11;
            bool succeeded = false;

            do
            {
                try
                {
                    using ( var fs = File.Open( filename, FileMode.Create, FileAccess.Write ) )
                    using ( var cs = new CryptoStream( fs, cryptoTransform(), CryptoStreamMode.Write ) )
                    {
                        foreach ( var profile in obj )
                        {
                            // This clears DockStation on the caller's own profile objects, so the
                            // caller sees the property emptied after saving.
                            profile.DockStation = null;
                        }

                        var serializer = new DataContractSerializer( typeof( List<Profile> ) );
                        serializer.WriteObject( cs, obj.ConvertAll( input => input ) );
                        succeeded = true;
                    }

                    // Runs after the streams close, so the ACL is set on a finished file. If it
                    // throws, the attempt counts as failed and the file is written again.
                    GrantModifyToEveryone( filename );
                }
                catch (Exception)
                {
                    succeeded = false;
                    Thread.Sleep( 100 );
                }

                if ( succeeded )
                {
                    break;
                }
            } while ( --attempts > 0 );

            if ( !succeeded )
            {
                throw new IOException( "Failed to write the profiles file " + filename );
            }
        }
        public static List<Profile> DecryptAndDeserialize(string filename, Func<ICryptoTransform> cryptoTransform)
        {
            var profiles = new List<Profile>();
            int attempts = 11;
            bool succeeded = false;

            do
            {
                try
                {
                    using ( var fs = File.Open( filename, FileMode.Open, FileAccess.Read ) )
                    using ( var cs = new CryptoStream( fs, cryptoTransform(), CryptoStreamMode.Read ) )
                    {
                        var serializer = new DataContractSerializer( typeof( List<Profile> ) );
                        profiles = (List<Profile>)serializer.ReadObject( cs );
                        succeeded = true;
                    }
                }
                catch (CryptographicException)
                {
                    // A decryption failure skips the pause and does not count as a failure. The
                    // main file is deleted, the backup is copied over it and then deleted, and the
                    // next pass reads the restored copy.
                    System.Diagnostics.Trace.WriteLine( "CryptographicException while trying to open file with profiles."
                        + " The most possible caise for that - profiles file is corrupted. Trying to remove corrupted file and use backup file..." );

                    try
                    {
                        File.Delete( filename );
                        var backupFileName = GetBackupFileName( filename );
                        if ( !string.IsNullOrWhiteSpace( backupFileName ) && File.Exists( backupFileName ) )
                        {
                            File.Copy( backupFileName, filename, true );
                            GrantModifyToEveryone( filename );
                            File.Delete( backupFileName );
                        } else
                        {
                            // With no backup, each later pass fails to open the deleted file and
                            // lands in the general catch until the attempts run out.
                            System.Diagnostics.Trace.WriteLine( "Bacup file does not exist" );
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine( "Failed to remove file with profiles with exception: " + ex );
                    }
                }
                catch (Exception)
                {
                    // Other errors are retried after 100 ms. Once the attempts are used up, the
                    // method returns an empty list and does not throw.
                    succeeded = false;
                    Thread.Sleep( 100 );
                }

                if ( succeeded )
                {
                    break;
                }
            } while ( --attempts > 0 );

            return profiles.ConvertAll( input => input );
        }
    }
}
