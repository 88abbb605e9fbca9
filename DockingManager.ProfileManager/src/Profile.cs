/*
 * Holds one docking profile: the dock's identity and credentials, connection options, and runtime
 * docking flags. A profile is built with default values, from a dock station, as a copy of another
 * profile, or from SerializationInfo. That last path uses the key names GetObjectData writes, and
 * several of them differ from the property names. Equality and hashing rest on Id and a fixed set
 * of settings, and leave the runtime flags out.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using DockingManager.Interfaces;

namespace DockingManager.ProfileManager
{
    public class Profile
    {
        public Guid Id { get; set; }
        public int Rank { get; set; }
        public string ProfileName { get; set; }
        public string DockName { get; set; }
        public string DockId { get; set; }
        public int WorkingChannel { get; set; }
        public int SecurityOption { get; set; }
        public bool IsEnabledAutoDock { get; set; }
        public bool IsEnabledHotPlug { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// This is a live object, not a setting: EncryptAndSerialize sets it to null before
        /// writing, and AreEqual ignores it.
        /// </summary>
        public DockStation DockStation { get; set; }
        public bool IsInUse { get; set; }

        public bool IsDocking { get; set; }

        public bool IsUnDocking { get; set; }

        public byte ProximityRange { get; set; }

        public bool IsProximityEnabled { get; set; }
        public bool IsFavorited { get; set; }

        /// <summary>
        /// Starts with a new Id, hot plug and proximity on, and an empty name; Password, DockId and
        /// DockName stay null.
        /// </summary>
        public Profile()
        {
            Id = Guid.NewGuid();
            IsProximityEnabled = true;
            ProfileName = string.Empty;
            IsEnabledHotPlug = true;
            IsDocking = false;
            IsUnDocking = false;
        }

        /// <summary>
        /// Copies every property; DockStation is shared by reference, and a null copyInstance
        /// throws.
        /// </summary>
        public Profile(Profile copyInstance)
        {
            Id = copyInstance.Id;
            Rank = copyInstance.Rank;
            ProfileName = copyInstance.ProfileName;
            DockName = copyInstance.DockName;
            DockId = copyInstance.DockId;
            WorkingChannel = copyInstance.WorkingChannel;
            SecurityOption = copyInstance.SecurityOption;
            IsEnabledAutoDock = copyInstance.IsEnabledAutoDock;
            IsEnabledHotPlug = copyInstance.IsEnabledHotPlug;
            Password = copyInstance.Password;
            DockStation = copyInstance.DockStation;
            IsInUse = copyInstance.IsInUse;
            IsDocking = copyInstance.IsDocking;
            IsUnDocking = copyInstance.IsUnDocking;
            ProximityRange = copyInstance.ProximityRange;
            IsProximityEnabled = copyInstance.IsProximityEnabled;
            IsFavorited = copyInstance.IsFavorited;
        }


        /// <summary>
        /// Set only by the deserializing constructor; ShallowCopy copies it with the other fields.
        /// </summary>
        protected readonly StreamingContext Context;

        /// <summary>
        /// This constructor does not chain to the parameterless one, so any value it doesn't read
        /// keeps the type default. Data without IsProximityEnabled therefore loads with it false,
        /// while a missing IsEnabledHotPlug falls back to true through TryGetValue.
        /// </summary>
        protected Profile(SerializationInfo info, StreamingContext context)
        {
            Context = context;

            // Keys such as ID, BSSID, SSID and IsEnabledAutoConnect are required, because GetValue
            // throws SerializationException when a name is absent.
            Id = (Guid)info.GetValue( "ID", typeof( Guid ) );
            IsEnabledAutoDock = (bool)info.GetValue( "IsEnabledAutoConnect", typeof( bool ) );
            IsEnabledHotPlug = info.TryGetValue( "IsEnabledHotPlug", true );
            ProfileName = (string)info.GetValue( "ProfileName", typeof( string ) );
            DockId = (string)info.GetValue( "BSSID", typeof( string ) );
            DockName = (string)info.GetValue( "SSID", typeof( string ) );
            Password = (string)info.GetValue( "Password", typeof( string ) );
            Rank = (int)info.GetValue( "Rank", typeof( int ) );
            SecurityOption = (int)info.GetValue( "SecurityOption", typeof( int ) );
            WorkingChannel = (int)info.GetValue( "WorkingChannel", typeof( int ) );
            IsInUse = (bool)info.GetValue( "IsInUse", typeof( bool ) );
            IsDocking = (bool)info.GetValue( "IsDocking", typeof( bool ) );
            IsUnDocking = (bool)info.GetValue( "IsUnDocking", typeof( bool ) );

            // These three are optional and are checked by name first, so data written without them
            // still loads.
            if (ExistsMember( "ProximityRange", info ))
            {
                ProximityRange = (byte)info.GetValue( "ProximityRange", typeof( byte ) );
            }

            if (ExistsMember( "IsProximityEnabled", info ))
            {
                IsProximityEnabled = (bool)info.GetValue( "IsProximityEnabled", typeof( bool ) );
            }

            if (ExistsMember( "IsFavorited", info ))
            {
                IsFavorited = (bool)info.GetValue( "IsFavorited", typeof( bool ) );
            }
        }

        /// <summary>
        /// Scans every stored name in order with a case-sensitive match and stops at the first hit.
        /// </summary>
        internal bool ExistsMember( string memberName, SerializationInfo serializationInfo )
        {
            var exists = false;

            var enumerator = serializationInfo.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                if (current.Name.Equals( memberName ))
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        /// <summary>
        /// Keeps the parameterless defaults, turns auto-dock on and copies the station's fields; a
        /// secured station gives SecurityOption 1, otherwise 0.
        /// </summary>
        public Profile(DockStation dockStation)
            : this()
        {
            IsEnabledAutoDock = true;
            Id = Guid.NewGuid();
            if (dockStation != null)
            {
                DockId = dockStation.DockId;
                DockName = dockStation.Name;
                Password = dockStation.Passphrase;
                SecurityOption = dockStation.IsSecured ? 1 : 0;
                DockStation = dockStation;
                ProximityRange = (byte)dockStation.ProximityRange;
            }

            // With a null station DockName stays null, so ProfileName becomes an empty string.
            ProfileName = DockName ?? string.Empty;
        }

        /// <summary>
        /// Uses the same keys the deserializing constructor reads, including the three optional
        /// ones, so every field except DockStation loads back.
        /// </summary>
        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            if ( info == null )
                throw new ArgumentNullException( "info" );

            info.AddValue( "ID", Id );
            info.AddValue( "IsEnabledAutoConnect", IsEnabledAutoDock );
            info.AddValue("IsEnabledHotPlug", IsEnabledHotPlug);
            info.AddValue( "ProfileName", ProfileName );
            info.AddValue( "BSSID", DockId );
            info.AddValue( "SSID", DockName );
            info.AddValue( "Password", Password );
            info.AddValue( "Rank", Rank );
            info.AddValue( "SecurityOption", SecurityOption );
            info.AddValue( "WorkingChannel", WorkingChannel );
            info.AddValue( "IsInUse", IsInUse );
            info.AddValue( "IsDocking", IsDocking );
            info.AddValue( "IsUnDocking", IsUnDocking );
            info.AddValue( "ProximityRange", ProximityRange );
            info.AddValue("IsProximityEnabled", IsProximityEnabled);
            info.AddValue( "IsFavorited", IsFavorited );
        }

        /// <summary>
        /// Walks from the runtime type up to object and copies every instance field, including the
        /// auto-property backing fields and the readonly Context. The destination's type must
        /// declare all those fields, or SetValue throws.
        /// </summary>
        public void ShallowCopy( Profile destination )
        {
            for ( var t = GetType(); t != null; t = t.BaseType )
            {
                UpdateForType( t, this, destination );
            }
        }

        public static void ApplyProfileRestrictions(Profile profile)
        {
            // Only a profile whose SecurityOption matches EnumSecurity.None loses its password.
            if (profile.SecurityOption == (int) EnumSecurity.None)
            {
                profile.Password = string.Empty;
            }
        }

        private static void UpdateForType( Type type, Profile source, Profile destination )
        {
            // GetFields on a derived type omits private fields of its base types, which is why
            // ShallowCopy calls this once for each level.
            var fieldInfoArray = type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
            foreach ( var fieldInfo in fieldInfoArray )
                fieldInfo.SetValue( destination, fieldInfo.GetValue( source ) );
        }

        /// <summary>
        /// The same reference, including both null, is equal; exactly one null is not.
        /// </summary>
        public static bool AreEqual( Profile profile1, Profile profile2 )
        {
            if ( ReferenceEquals( profile1, profile2 ) )
                return true;

            if ( profile1 == null || profile2 == null )
                return false;

            // IsInUse, IsDocking, IsUnDocking, IsFavorited and DockStation are not compared, so
            // profiles that differ only in IsFavorited count as equal.
            if ( profile1.Id == profile2.Id &&
                 profile1.DockId == profile2.DockId &&
                 profile1.DockName == profile2.DockName &&
                 profile1.Password == profile2.Password &&
                 profile1.ProfileName == profile2.ProfileName &&
                 profile1.IsEnabledAutoDock == profile2.IsEnabledAutoDock &&
                 profile1.IsEnabledHotPlug == profile2.IsEnabledHotPlug &&
                 profile1.Rank == profile2.Rank &&
                 profile1.SecurityOption == profile2.SecurityOption &&
                 profile1.WorkingChannel == profile2.WorkingChannel &&
                 profile1.ProximityRange == profile2.ProximityRange &&
                 profile1.IsProximityEnabled == profile2.IsProximityEnabled )
                return true;

            return false;
        }

        public static bool NotEuqal( Profile profile1, Profile profile2 )
        {
            return !AreEqual( profile1, profile2 );
        }

        public override bool Equals( object obj )
        {
            return AreEqual( this, obj as Profile );
        }

        /// <summary>
        /// Hashing by Id alone agrees with Equals, because equal profiles always share an Id.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
