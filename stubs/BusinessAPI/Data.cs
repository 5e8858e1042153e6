// Stand-in for HIMSA Noah 4 BusinessAPI (assembly BusinessAPI): the Noah data objects that the lorvoRa
// Noah apps read: user, patient, sessions, actions, modules. Plain in-memory objects; no Noah database.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Himsa.Noah.Common
{
    public class DataType
    {
        public int Code { get; set; }
        public int Format { get; set; }
        public int FormatExt { get; set; }
    }
}

namespace Himsa.Noah.Exceptions
{
    public class Noah_E_Module_OfSameType_Already_LaunchedException : Exception
    {
        public Noah_E_Module_OfSameType_Already_LaunchedException(string message) : base(message) { }
    }
}

namespace Himsa.Noah.BusinessAPI
{
    using Himsa.Noah.Common;

    public class User
    {
        public int UserID { get; set; }
        public string Initials { get; set; }
        public string Name { get; set; }
    }

    public class Patient
    {
        public int Id { get; set; }
        public int Number { get; set; }
        public Guid PatientGUID { get; set; } = Guid.NewGuid();
        public int ActivePatient { get; set; }
        public Sessions Sessions { get; set; } = new Sessions();
        public int SessionCount { get; set; }
        public DateTime BirthDate { get; set; }
        public int Gender { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Salutation { get; set; }
        public string Title { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Province { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string HomeTelephone { get; set; }
        public string WorkTelephone { get; set; }
        public string MobileTelephone { get; set; }
        public string SSNumber { get; set; }
        public string EMail { get; set; }
        public string Insurance1 { get; set; }
        public string Insurance2 { get; set; }
        public string Referral { get; set; }
        public string Physician { get; set; }
        public string Other1 { get; set; }
        public string Other2 { get; set; }
    }

    public class Session
    {
        public int ID { get; set; }
        public DateTime CreateDate { get; set; }
        public Actions Actions { get; set; } = new Actions();
    }

    public class Sessions : ObservableCollection<Session>
    {
        public Session Get(int id) { return this.FirstOrDefault(s => s.ID == id); }
    }

    public class Action
    {
        public int ID { get; set; }
        public DataType DataType { get; set; } = new DataType();
        public Module Module { get; set; }
        public int ModuleID { get; set; }
        public int DeviceType { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        public string UserInitials { get; set; }
        public string Description { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public DateTime ActionGroup { get; set; }
        public bool Hidden { get; set; }
        public bool Removed { get; set; }
        public Guid ActionGUID { get; set; } = Guid.NewGuid();
    }

    public class Actions : ObservableCollection<Action>
    {
        public Action Get(int id) { return this.FirstOrDefault(a => a.ID == id); }
        public bool Remove(int id) { return Remove(Get(id)); }
    }

    /// <summary>A Noah module (fitting or measurement program). The stand-in has no module programs to start.</summary>
    public class Module
    {
        public int ModuleID { get; set; }
        public string Name { get; set; }
        public int RunningInstances { get; set; }
        public IEnumerable<DataType> CanShow { get; set; } = new List<DataType>();

        /// <summary>
        /// Here the method only throws when RunningInstances is above zero and otherwise returns at
        /// once, ignoring action and parameter and never changing RunningInstances; the BusinessAPI
        /// method starts the module.
        /// </summary>
        public void LaunchWithAction(Action action, object parameter)
        {
            if (RunningInstances > 0)
                throw new Himsa.Noah.Exceptions.Noah_E_Module_OfSameType_Already_LaunchedException(Name);
        }
    }

    public class Modules : Collection<Module> { }
}
