/*
 * Holds the release notes shown by the changelog command. Each Log pairs a version label with its
 * lines of text, and Logs keeps one Log per release in private fields. RegisterLogs copies these
 * into the public updates array from oldest to newest. Program.DisplayChangeLog then walks that
 * array backwards, so the newest release prints first.
 */
namespace TordaTia
{
    /// <summary>
    /// A value type, so a default Log has a null version and null data; callers read data.Length,
    /// so every displayed entry must have lines.
    /// </summary>
    public struct Log
    {
        public string version;
        public string[] data;

        public Log (string version, string[] logInput)
        {
            data = logInput;
            this.version = version;
        }
    }

    public class Logs
    {
        /// <summary>
        /// Sized for exactly four releases. Until RegisterLogs runs, every slot is a default Log,
        /// and adding a fifth release means enlarging this array or its assignment throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Log[] updates = new Log[4];

        /// <summary>
        /// Notes for 2.0. Each string is printed as its own console line, with leading spaces and
        /// '&gt;' marking sub-points.
        /// </summary>
        Log v2_0 = new Log(  "2.0",

            new string[]{"-Added support for making and loading custom alphabets for more secure encryption",
                "   >A message can only be decoded if both the encryption and decryption processes are using the same",
                "    alphabet and key. Alphabets all share the same characters, but the order in which the file reads",
                "    them is different causing the decryption to fail. Simplified: Alphabets are the order of characters,",
                "    not which characters are used. Users can create their own character order or randomly generate one",
                "-Added three new commands:",
                "   >alpha.create.path.isRandom     //Creates an alphabet file at the location specified",
                "   >alpha.load.path     //Loads an alphabet file at the location specified",
                "   >alpha.reset     //Sets the alphabet to the default",
                "-Added support for many new characters, including lowercase letters and encrypted spaces!"}
            );

        /// <summary>
        /// Notes for 2.1, covering the configuration file and the file commands.
        /// </summary>
        Log v2_1 = new Log(  "2.1",

            new string[]{"-Added change log",
                "   >Has update information including additions, fixes, subtractions, changes, etc!",
                "-Added a configuration system and file",
                "   >Users can setup default alphabets and directories. All data is saved between uses.",
                "    When using a default path, all files are assumed to be linked to that path, so users",
                "    will need reset the default path before use",
                "   >Added several config commands: See help in the config menu",
                "-Added four new commands:",
                "   >changelog     //Displays a history of program updates",
                "   >config     //Opens the configuration menu",
                "   >E-file.path.key     //Encrypts a existing file based on the given key",
                "   >D-file.path.key     //Decrypts a given file based on the given key",
                "-Fixed error where a alphabet would insert random spaces into the decoded string"}
            );

        /// <summary>
        /// Notes for 3.0, covering the image commands.
        /// </summary>
        Log v3_0 = new Log(  "3.0",

            new string[]{"-Added image encryption/decryption capability",
                "   >Images are transformed into a string of text, which is NOT encrypted because",
                "    it takes several hours due to the large amount of characters. Don't worry though,",
                "    the text can't be decoded into an image easily without this program and the key!",
                "-Added two new commands",
                "   >E-image.imagePath.filePath.key     //Encrypts an image into a file",
                "   >D-image.filePath.outputImagepath.key     //Decrypts a file into an image"}
            );

        /// <summary>
        /// Notes for 3.1, which sits in the last slot and is therefore printed first and
        /// highlighted.
        /// </summary>
        Log v3_1 = new Log(  "3.1",

            new string[]{"-Added credits",
            "-Officially out of the development stage, so updates will be less frequent",
                "   >Content additions will probably be mostly request only, unless I see a reason",
            "    to add a new feature!",
                "   >If you have a request for more content please leave me a comment on my YouTube",
            "    channel(Link in credits) and I will consider adding it to the program!",
                "   >On the off chance that I get really excited about crytography again, I may return",
            "    TordaTia back to the dev stage to add some more features but for the time being I'm finished!",
                "   >As for suggestions, I would be looking for more config settings that you would like me to add",
            "-Fixed issue were the program would crash when exiting the config window."}
            );

        /// <summary>
        /// Must be called on each new Logs before updates is read; the slot order here decides the
        /// display order, since the last slot is treated as the current release.
        /// </summary>
        public void RegisterLogs ()
        {
            updates[0] = v2_0;
            updates[1] = v2_1;
            updates[2] = v3_0;
            updates[3] = v3_1;
        }
    }
}
