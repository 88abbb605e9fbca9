/*
 * A stored dock profile: identity, security, channel and user options such as auto-dock, hot-plug
 * and proximity. Equality compares a chosen set of stored settings, while the hash uses Id alone.
 * Equal profiles always share an Id, so hashing stays consistent with Equals.
 */
using System;

namespace DockingManager
{
    public class Profile
    {
        public Guid Id { get; set; }

        public int  Rank { get; set; }

        public string ProfileName { get; set; }

        public string DockName { get; set; }

        public string DockId { get; set; }

        public int WorkingChannel { get; set; }

        public int SecurityOption { get; set; }

        public bool IsEnabledAutoDock { get; set; }

        public bool IsEnabledHotPlug { get; set; }

        public bool IsDocking { get; set; }

        public bool IsUnDocking { get; set; }

        public string Password { get; set; }

        public bool IsInUse { get; set; }

        public byte ProximityRange { get; set; }

        public bool IsProximityEnabled { get; set; }

        public bool IsFavorited { get; set; }

        public Profile()
        {}

        /// <summary>
        /// Two null references are equal; exactly one null is unequal. Otherwise twelve fields must
        /// match, with strings compared by value. IsDocking, IsUnDocking, IsInUse and IsFavorited
        /// are ignored, so profiles that differ only in those count as equal.
        /// </summary>
        public static bool AreEqual(Profile profile1, Profile profile2)
        {
            if (Object.ReferenceEquals(profile1, profile2)) return true;
            if (profile1 == null || profile2 == null) return false;
            if ((profile1.Id == profile2.Id)
                && (profile1.DockId == profile2.DockId)
                && (profile1.DockName == profile2.DockName)
                && (profile1.Password == profile2.Password)
                && (profile1.ProfileName == profile2.ProfileName)
                && (profile1.IsEnabledAutoDock == profile2.IsEnabledAutoDock)
                && (profile1.IsEnabledHotPlug == profile2.IsEnabledHotPlug)
                && (profile1.Rank == profile2.Rank)
                && (profile1.SecurityOption == profile2.SecurityOption)
                && (profile1.WorkingChannel == profile2.WorkingChannel)
                && (profile1.ProximityRange == profile2.ProximityRange)
                && (profile1.IsProximityEnabled == profile2.IsProximityEnabled)
                )
                return true;
            return false;
        }

        /// <summary>
        /// Plain negation of AreEqual, including its null rules.
        /// </summary>
        public static bool NotEuqal(Profile profile1, Profile profile2)
        {
            return !AreEqual(profile1, profile2);
        }

        public override bool Equals(object obj)
        {
            // A non-Profile argument becomes null through 'as', so the result is false unless this
            // is compared with itself.
            return AreEqual(this, obj as Profile);
        }

        /// <summary>
        /// Hashing only Id keeps hashes equal for equal profiles, because AreEqual requires
        /// matching Ids.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
