/*
 * Declares access-level enums and two field-only data holders, one for a mobile app and one for a
 * single permission setting. Nothing here has behavior, so any rules on these fields come from the
 * code that fills them.
 */
using System;

namespace lorvoRa.welritra.Noah
{
    public enum AppAccessLevel
    {
        None,
        Limited,
        Full
    }
    public enum AccessLevel
    {
        None,
        Limited,
        Full
    }
    public class MobileAppData
    {
        public string Name;
        public string Type;
        public int ModuleId;
        public string Version;
        public string AcceptStatus;
        public int[] Permission;
    }
    public class AppPermissionSet
    {
        public int Id;
        public string Name;
        public string Type;
        public bool Required;
        public bool Default;
        public bool ReadOnly;
        public int MinLength;
        public int MaxLength;
    }
}
