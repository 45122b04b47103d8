// Stand-in for NDesk.Options (not served by NuGet): the same option syntax, parsed by Mono.Options,
// which grew out of it.
namespace NDesk.Options
{
    public class OptionSet : Mono.Options.OptionSet
    {
    }
}
