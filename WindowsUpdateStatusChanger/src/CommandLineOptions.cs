/*
 * Parses the process's command-line flags into a lazily created shared instance that records
 * whether updates should be enabled or disabled. ParseCommandLine must run before Enable or
 * Disable are read, and it ends the process itself when help is asked for or no arguments are
 * given.
 */
using System;
using NDesk.Options;

namespace WindowsUpdateStatusChanger
{
    public class CommandLineOptions
    {
        private static CommandLineOptions instance;
        bool _enable = false;
        public bool Enable { get { return _enable; } }
        bool _disable = false;
        public bool Disable { get { return _disable; } }
        public static CommandLineOptions Instance
        {
            get
            {
                if (instance == null) instance = new CommandLineOptions();
                return instance;
            }
            set { instance = value; }
        }
        private CommandLineOptions()
        {

        }

        public void ParseCommandLine()
        {                                
            OptionSet opts = new OptionSet();                
            bool showHelp = false;

            // Each flag clears the other, so when both appear, the later one on the command line
            // wins.
            opts.Add("enablewu", "Enable WindowsUpsate.", (v) => 
            { 
                _enable = true;
                _disable = false;
            });
            opts.Add("disablewu", "Disable WindowsUpsate.", (v) =>
            {
                _disable = true;
                _enable = false;
            });                              
            opts.Add("?|h|help", "show this message and exit", v => showHelp = true);

            opts.Parse(Environment.GetCommandLineArgs());
           
            // The first element is the program path, so a length of one means no arguments were
            // given.
            if (Environment.GetCommandLineArgs().GetLength(0) == 1)
                showHelp = true;

            if (showHelp)
            {
                Console.WriteLine("Options:");
                opts.WriteOptionDescriptions(Console.Out);                              
                Environment.Exit(0); 
            }

        }
    }//end of class
}
