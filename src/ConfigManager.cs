/*
 * Keeps the program settings in a hidden file named config.EV, resolved against the current
 * working directory. SaveConfig writes a Config with BinaryFormatter, and LoadConfig reads it back
 * through AllowedTypesBinder, then publishes it to Program.instance along with the active
 * alphabet. Configuration runs a small command loop that edits the Config it is given in place. On
 * exit it saves that Config and immediately reloads it, so Program.instance.alpha follows the new
 * default alphabet.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace TordaTia
{
    public static class ConfigManager
    {
        /// <summary>
        /// Clears the hidden flag on an existing file before opening it and sets it again once the
        /// stream is closed, so config.EV stays hidden between runs.
        /// </summary>
        public static void SaveConfig (Config config) 
        {
            FileInfo file = new FileInfo("config.EV");
            if (File.Exists("config.EV"))
                file.Attributes &= ~FileAttributes.Hidden;

            BinaryFormatter formatter = new BinaryFormatter();
            FileStream stream = File.Open("config.EV", FileMode.OpenOrCreate);
            formatter.Serialize(stream, config);
            stream.Close();

            file.Attributes |= FileAttributes.Hidden;
        }

        /// <summary>
        /// Must run before any command that uses Program.instance.config or alpha, which is why
        /// Main calls it first. Without a file, a Config with an empty path and no alphabet is
        /// used, and it is not written until SaveConfig runs.
        /// </summary>
        public static void LoadConfig ()
        {
            if (File.Exists("config.EV"))
            {
                FileInfo file = new FileInfo("config.EV");
                file.Attributes &= ~FileAttributes.Hidden;

                BinaryFormatter formatter = new BinaryFormatter();
                // The binder is needed here because a Config carries an AlphaFile, and only types
                // listed in AllowedTypesBinder may appear in the stream.
                formatter.Binder = new AllowedTypesBinder();
                FileStream stream = File.Open("config.EV", FileMode.Open);
                Program.instance.config = (Config)formatter.Deserialize(stream);
                stream.Close();

                file.Attributes |= FileAttributes.Hidden;
            }
            else
            {
                Program.instance.config = new Config("", null);
            }

            // A config without a default alphabet falls back to Program.defaultAlpha; otherwise
            // the saved order replaces whatever alphabet was active, including one loaded with
            // alpha.load.
            if (Program.instance.config.defaultAlphabet == null)
                Program.instance.alpha = Program.defaultAlpha;
            else
                Program.instance.alpha = Program.instance.config.defaultAlphabet.customAlpha;
        }

        public static void Configuration (Config currentConfig)
        {
            while (true)
            {
                Console.Clear();
                Console.WriteLine("Default Path:    " + currentConfig.defaultPath);
                Console.WriteLine("Default Alphabet:    " + (currentConfig.defaultAlphabet == null ? "" : currentConfig.defaultAlphabet.name));
                // Commands are split on '.', so 'defaultpath.docs' gives ['defaultpath','docs']
                // and sets the path to 'docs' plus the directory separator; a path containing a
                // period is cut at that period.
                string[] flags = Console.ReadLine().Split('.');

                try
                {
                    if (flags[0] == "defaultpath")
                    {
                        if (flags[1] == "reset")
                            currentConfig.defaultPath = "";
                        else
                            currentConfig.defaultPath = flags[1] + Path.DirectorySeparatorChar;
                    }
                    else if (flags[0] == "alpha")
                    {
                        if (flags[1] == "reset")
                            currentConfig.defaultAlphabet = null;
                        else 
                        { 
                            // The alphabet file is looked up under the current default path, so
                            // changing the path first changes where 'alpha.name' searches.
                            if (File.Exists(currentConfig.defaultPath + flags[1] + ".alpha"))
                            {
                                BinaryFormatter formatter = new BinaryFormatter();
                                formatter.Binder = new AllowedTypesBinder();
                                FileStream stream = File.Open(currentConfig.defaultPath + flags[1] + ".alpha", FileMode.Open);
                                currentConfig.defaultAlphabet = (AlphaFile)formatter.Deserialize(stream);
                                stream.Close();
                            }
                            else
                            {
                                Console.WriteLine("File does not exist");
                                Console.ReadKey();
                            }
                        }
                    }
                    else if (flags[0] == "help")
                    {
                        Console.ForegroundColor = ConsoleColor.DarkGray;
                        Console.WriteLine("");
                        Console.WriteLine("Commands:");
                        Console.WriteLine("defaultpath.path/reset     //Sets or resets the default path");
                        Console.WriteLine("alpha.path/reset     //Sets or resets the default alphabet");
                        Console.WriteLine("exit     //Returns to main program");
                        Console.ResetColor();
                        Console.ReadKey();
                    }
                    else if (flags[0] == "exit")
                    {
                        break;
                    }
                    else
                    {
                        Console.WriteLine("Unknown Command. Use help for a list of commands");
                        Console.ReadKey();
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // A command missing its argument, such as a plain 'alpha', throws when reading
                    // flags[1] and lands here.
                    if (flags[0] == "defaultpath")
                        Console.WriteLine("Incorrect Arguments: defaultpath.path/reset");
                    else if (flags[0] == "alpha")
                        Console.WriteLine("Incorrect Arguments: alpha.path/reset");
                    Console.ReadKey();
                }
            }
            // Saving and then reloading makes the edits take effect in Program.instance at once.
            SaveConfig(currentConfig);
            LoadConfig();
        }
    }

    [Serializable]
    public class Config
    {
        /// <summary>
        /// An empty default path leaves user paths relative to the working directory; a non-empty
        /// one is prefixed to every path the commands receive.
        /// </summary>
        public string defaultPath = "";
        public AlphaFile defaultAlphabet;

        public Config(string defaultPath, AlphaFile defaultAlpha)
        {
            this.defaultPath = defaultPath;
            this.defaultAlphabet = defaultAlpha;
        }
    }
}
