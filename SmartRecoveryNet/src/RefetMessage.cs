namespace SmartRecoveryNet
{
    /// <summary>
    /// Texts shown to the user for the module's states, taken from RefetErrorsDictionary.
    /// </summary>
    public class RefetMessage
    {
        public const RefetErrorsDictionary.RefetErrors BackgroundRefetNotInstalled = RefetErrorsDictionary.RefetErrors.E_FET_NOINSTALLRE;

        public string GetMessage(RefetErrorsDictionary.RefetErrors message)
        {
            return RefetErrorsDictionary.refetDictionary[message];
        }
    }
}
