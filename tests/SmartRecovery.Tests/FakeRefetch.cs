using System.Collections.Generic;
using System.Runtime.InteropServices;
using OUTPROCSITELib;
using Refetched;

namespace SmartRecovery.Tests
{
    /// <summary>
    /// A test's own IRefetch, set on RefetNet's _refet: the stand-in's behaviour, with the edition,
    /// the licence state and text, and an RPC error on setting the password, under the test's
    /// control, and the keys and options that reach Recover, Uninstall, Save and SaveEx recorded
    /// instead of carried out.
    /// </summary>
    class FakeRefetch : IRefetch, Configuration
    {
        readonly RecoveryModule module = new RecoveryModule();
        readonly ModuleConfiguration configuration = new ModuleConfiguration();
        /// <summary>
        /// Each entry is one string, such as "Recover 3" or "SaveEx 1 2": the method name, the key
        /// and, for SaveEx only, the option word.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public int MaxRpCount { get; set; } = RecoveryModule.MaxRpCount;
        public REF_TRIAL Trial { get; set; } = REF_TRIAL.REF_TRIAL_UNREGISTERED;
        public string RegisterInfo { get; set; } = "";
        public bool RpcError { get; set; }

        /// <summary>
        /// The fake returns itself as its Configuration, so the tool's settings calls reach the
        /// members below, where RpcError can act, instead of a separate ModuleConfiguration.
        /// </summary>
        Configuration IRefetch.Configuration { get { return this; } }
        public PartitionInfo PartInfo { get { return module.PartInfo; } }
        public RePoint RecoveryPoint { get { return module.RecoveryPoint; } }
        public REF_STATE State { get { return module.State; } }
        public string VersionInfo { get { return module.VersionInfo; } }
        public bool CheckPassword(string password) { return module.CheckPassword(password); }
        public void Register(string orgName, string serialCode) { module.Register(orgName, serialCode); }
        public void Delete(int key, bool restart) { module.Delete(key, restart); }
        public void Uninstall(int key, bool restart) { Calls.Add("Uninstall " + key); }
        public void Recover(int key, bool restart) { Calls.Add("Recover " + key); }
        public void Save(REF_ACTION action, string name, string detail, int key, bool restart) { Calls.Add("Save " + key); }
        public void SaveEx(REF_ACTION action, string name, string detail, int key, uint option) { Calls.Add("SaveEx " + key + " " + option); }

        public string Password { set { if (RpcError) throw new COMException("RPC", SmartRecoveryNet.RefetNet.RPC_ERROR_CODE); configuration.Password = value; } }
        public REF_CONF_RM Remode { get { return configuration.Remode; } }
        public int ProtectAreaWarningScale { get { return configuration.ProtectAreaWarningScale; } set { configuration.ProtectAreaWarningScale = value; } }
        public void SetRemode(REF_CONF_RM mode, object days) { configuration.SetRemode(mode, days); }
        public void SetAutoParam(ReAutoType type, int days, int hour, int minutes) { configuration.SetAutoParam(type, days, hour, minutes); }
        public int GetAutoParam(out ReAutoType type, out int days, out int hour) { return configuration.GetAutoParam(out type, out days, out hour); }
        public void AddDosKey(int function, bool checkPwd, int key, int stateKey) { configuration.AddDosKey(function, checkPwd, key, stateKey); }
        public void DelDosKey(int index) { configuration.DelDosKey(index); }
        public void GetDosKey(int index, out int function, out int key, out int stateKey, out bool checkPwd) { configuration.GetDosKey(index, out function, out key, out stateKey, out checkPwd); }
    }
}
