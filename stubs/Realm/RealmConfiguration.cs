// Stand-in for the Realm package: where a Realm lives and how it is opened.
using System;
using System.IO;

namespace Realms
{
    public abstract class RealmConfigurationBase
    {
        /// <summary>Full path of the store file.</summary>
        public string DatabasePath { get; }

        public ulong SchemaVersion { get; set; }

        /// <summary>Kept, but the JSON file is written in the clear.</summary>
        public byte[] EncryptionKey { get; set; }

        protected RealmConfigurationBase(string optionalPath)
        {
            // A bare file name goes into the app's own files folder, as on the phone: here the
            // host's data folder.
            DatabasePath = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, optionalPath ?? "default.realm");
        }
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

        public delegate bool ShouldCompactDelegate(ulong totalBytes, ulong bytesUsed);

        public static RealmConfiguration DefaultConfiguration { get; set; } = new RealmConfiguration();

        /// <summary>Runs once, inside a write, when the file's schema version is below <see cref="RealmConfigurationBase.SchemaVersion"/>.</summary>
        public MigrationCallbackDelegate MigrationCallback { get; set; }

        /// <summary>Asked once when an existing file is opened; the answer changes nothing here.</summary>
        public ShouldCompactDelegate ShouldCompactOnLaunch { get; set; }

        public RealmConfiguration(string optionalPath = null) : base(optionalPath)
        {
        }
    }

    /// <summary>Given to the migration callback: the file as it was, and the Realm being opened.</summary>
    public class Migration
    {
        /// <summary>Read by class name through <see cref="Realm.All(string)"/>, fields by their stored names.</summary>
        public Realm OldRealm { get; }

        public Realm NewRealm { get; }

        internal Migration(Realm oldRealm, Realm newRealm)
        {
            OldRealm = oldRealm;
            NewRealm = newRealm;
        }
    }
}
