/*
 * Runs the console program: Main loads settings, then loops reading a command line, splits it on
 * '.', and dispatches to the text, file, alphabet, image and configuration handlers. Text is
 * enciphered with a shift over an ordered alphabet of 95 characters: each character is replaced by
 * the one key places further along the active order, wrapping at the end, and decryption shifts
 * back. The active order lives in the shared Program.instance, together with the Config whose
 * default path is prefixed to every path the user types. ConfigManager.LoadConfig must set both
 * before any command runs. Encrypted text and alphabets are stored as BinaryFormatter files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace TordaTia
{
    /// <summary>
    /// Serialized form of enciphered text: Encrypt writes one entry per input line to a '.crypt'
    /// file, and Decrypt reads it back.
    /// </summary>
    [Serializable]
    public class CryptFile
    {
        public string[] lines;

        public CryptFile (string[] data)
        {
            this.lines = data;
        }
    }

    /// <summary>
    /// An alphabet order with a display name, written by CreateAlpha to a '.alpha' file and read by
    /// LoadAlpha, by the configuration menu, and as part of a saved Config.
    /// </summary>
    [Serializable]
    public class AlphaFile
    {
        public string name;
        /// <summary>
        /// The 95-slot array created here is replaced by the constructor's argument, so the length
        /// comes from whoever builds the file.
        /// </summary>
        public char[] customAlpha = new char[95];

        public AlphaFile (char[] alpha, string name)
        {
            this.name = name;
            this.customAlpha = alpha;
        }
    }
    
    class Program
    {
        public enum States
        {
            Menu,
            Encrypt,
            Decrypt,
        }

        /// <summary>
        /// Handles the E-image and D-image commands and reads its settings through
        /// Program.instance.
        /// </summary>
        public ImageHandler imageHandler = new ImageHandler();

        /// <summary>
        /// Main keeps looping while this equals Menu; the exit command ends the process with
        /// Environment.Exit instead.
        /// </summary>
        public static States state = States.Menu;
        public static string version = "3.1";
        /// <summary>
        /// The single shared instance: ConfigManager and ImageHandler reach config and alpha
        /// through it, and Main calls every instance method on it.
        /// </summary>
        public static Program instance = new Program();
        /// <summary>
        /// The fallback order, used when no alphabet is configured or after alpha.reset, and the
        /// source that CreateAlpha shuffles. The array initializer forces exactly 95 entries,
        /// matching the 95 used in the wrap arithmetic.
        /// </summary>
        public static char[] defaultAlpha = new char[95] { '\'', '\\', '0', '4', ' ', '5', '9', 'A', 'B', '(', ')', '-', '_', 'a', 'b', 'c', 'C', 'D', 'E', 'F', '6', '7', '8', 'G', 'H', 'I', '1', '2', '3', 'N', 'O', 'P', 'U', 'V', 'W', 'X', 'Y', 'Z', '`', '~', '!', '@', '#', '$', 'J', 'K', 'L', 'M', '%', '^', '&', '*', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'v', 'w', 'x', 'y', 'z', '=', '+', '{', '[', ']', '}', ';', 'Q', 'R', 'S', 'T', '|', ':', '"', ',', '<', 'q', 'r', 's', 't', 'u', '>', '.', '/', '?' };

        /// <summary>
        /// The active order used by all four cipher methods. It is null until LoadConfig runs, and
        /// encryption and decryption only round-trip when both use the same order and key.
        /// </summary>
        public char[] alpha;
        public Config config;

        static void Main(string[] args)
        {
            // Loading first is required: every command reads config.defaultPath, and the cipher
            // methods read alpha.
            ConfigManager.LoadConfig();

            while(state == States.Menu)
            {
                Console.Clear();
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.WriteLine("TordaTia");
                Console.ResetColor();
                Console.WriteLine("Version " + version);
                Console.WriteLine("");
                Console.WriteLine("");
                Console.WriteLine("What may I do for you today?");
                string line = Console.ReadLine();
                // Because arguments are separated by '.', paths cannot contain a period, which is
                // why file extensions are typed with '>' in the file and image commands.
                string[] flags = line.Split('.');

                try
                {
                    // For example, 'encrypt.notes' prompts for text and a key and writes
                    // notes.crypt under the default path; 'E-string' passes an empty path with
                    // isTemp true, so nothing is written.
                    if (flags[0] == "encrypt")
                        instance.Encrypt(flags[1], false);
                    else if (flags[0] == "E-string")
                        instance.Encrypt("", true);
                    else if (flags[0] == "decrypt")
                    {
                        int key;
                        // A missing key makes flags[2] throw IndexOutOfRangeException, which the
                        // catch below turns into a usage message; a non-numeric key is reported
                        // here instead.
                        if (int.TryParse(flags[2], out key))
                            instance.Decrypt(flags[1], key, false);
                        else
                        {
                            Console.WriteLine("The key must be an intager");
                            Console.ReadKey();
                        }
                    }
                    else if (flags[0] == "D-string")
                    {
                        int key;
                        // D-string takes its key from flags[1], since no file path is given.
                        if (int.TryParse(flags[1], out key))
                            instance.Decrypt("", key, true);
                        else
                        {
                            Console.WriteLine("The key must be an intager");
                            Console.ReadKey();
                        }
                    }
                    else if (flags[0] == "alpha")
                    {
                        // bool.Parse accepts 'true' or 'false' in any letter case, and other text
                        // throws FormatException, handled below. The reset branch only affects
                        // this session: the configured default alphabet returns the next time
                        // LoadConfig runs, such as on leaving the config menu.
                        if (flags[1] == "create")
                            instance.CreateAlpha(flags[2], bool.Parse(flags[3]));
                        else if (flags[1] == "load")
                            instance.LoadAlpha(flags[2]);
                        else if (flags[1] == "reset")
                            instance.alpha = defaultAlpha;
                        else
                        {
                            Console.WriteLine("Only use create, load or reset");
                            Console.ReadLine();
                        }
                    }
                    else if (flags[0] == "E-file")
                    {
                        // 'E-file.test>txt.3' splits into ['test','txt'] and encrypts test.txt
                        // with key 3. Without a '>', split[1] throws and the usage text is shown;
                        // any third piece after another '>' is ignored.
                        string[] split = flags[1].Split('>');
                        string path = split[0] + "." + split[1];
                        int key;

                        if (int.TryParse(flags[2], out key))
                            instance.EncryptFile(path, key);
                        else
                        {
                            Console.WriteLine("Key must be an intager");
                            Console.ReadKey();
                        }
                    }
                    else if (flags[0] == "D-file")
                    {
                        // Same '>' convention as E-file; the named file is deciphered in place.
                        string[] split = flags[1].Split('>');
                        string path = split[0] + "." + split[1];
                        int key;

                        if (int.TryParse(flags[2], out key))
                            instance.DecryptFile(path, key);
                        else
                        {
                            Console.WriteLine("Key must be an intager");
                            Console.ReadKey();
                        }
                    }
                    else if (flags[0] == "E-image")
                    {
                        string[] split = flags[1].Split('>');
                        string path = split[0] + "." + split[1];
                        int key;

                        // Only the source image needs '>' because its extension varies; the result
                        // name gets '.crypt' appended by the handler.
                        if (int.TryParse(flags[3], out key))
                            instance.imageHandler.EncryptImage(path, flags[2], key);
                        else
                        {
                            Console.WriteLine("Key must be an intager");
                            Console.ReadKey();
                        }
                    }
                    else if (flags[0] == "D-image")
                    {
                        int key;

                        // Neither path carries an extension: the handler appends '.crypt' to the
                        // first and '.png' to the second.
                        if (int.TryParse(flags[3], out key))
                            instance.imageHandler.DecryptImage(flags[1], flags[2], key);
                        else
                        {
                            Console.WriteLine("Key must be an intager");
                            Console.ReadKey();
                        }
                    }
                    else if (flags[0] == "help")
                    {
                        Console.ForegroundColor = ConsoleColor.DarkGray;
                        Console.WriteLine("");
                        Console.WriteLine("");
                        Console.WriteLine("Commands:");
                        Console.WriteLine("encrypt.path     //Creates a new file at the path location and encrypts data that is specified");
                        Console.WriteLine("decrypt.path.key     //Opens, decrypts, and writes the decrypted text in the console");
                        Console.WriteLine("E-string     //Runs a 1-time encryption that isn't saved to a file");
                        Console.WriteLine("D-string.key     //Runs a 1-time decryption that takes a pasted in phrase and a key, then decodes it");
                        Console.WriteLine("alpha.create.path.random?     //Creates a new alphabet for encryption. Can be user defined or random");
                        Console.WriteLine("alpha.load.path     //Loads a alphabet file to be used for encryption/decryption");
                        Console.WriteLine("alpha.reset     //Resets the current alphabet to the default");
                        Console.WriteLine("E-file.path.key     //Tries to encrypt a file at the given location. Use '>' instead of period to annotate the file type. Ex: test>txt");
                        Console.WriteLine("D-file.path     //Tries to decrypt a file at the given location");
                        Console.WriteLine("E-image.imagePath.resultPath.key     //Encrypts an image and pushes encryped info to another file.");
                        Console.WriteLine("D-image.encryptedPath.outputImagePath.key     //Decrypts a file and creates the decrypted image at a given location");
                        Console.WriteLine("changelog     //Displays a history of program updates");
                        Console.WriteLine("credits     //Displays the program credits");
                        Console.WriteLine("config     //Opens the configuration menu");
                        Console.WriteLine("exit     //Quits the program");
                        Console.ResetColor();
                        Console.ReadKey();
                    }
                    else if (flags[0] == "credits")
                    {
                        Console.Clear();
                        Console.ForegroundColor = ConsoleColor.Magenta;
                        Console.WriteLine("Lead EVERYTHING!!!!:");
                        Console.WriteLine("NorreTra, EvraTo");
                        Console.WriteLine("");
                        Console.WriteLine("See NorreTra on youtube at:");
                        Console.WriteLine("https://videos.example/channel/vault-creator");
                        Console.ResetColor();
                        Console.ReadKey();
                    }
                    else if (flags[0] == "changelog")
                        instance.DisplayChangeLog();
                    else if (flags[0] == "config")
                        ConfigManager.Configuration(instance.config);
                    else if (flags[0] == "exit")
                        Environment.Exit(0);
                    else
                    {
                        Console.WriteLine("Unknown Command. Use help for a list of commands");
                        Console.ReadKey();
                    }
                }
                catch(Exception e) when (e is IndexOutOfRangeException || e is FormatException)
                {
                    // Missing arguments and unparsable booleans arrive here; any other exception
                    // leaves Main and ends the program.
                    if (flags[0] == "encrypt")
                        Console.WriteLine("Incorrect Arguments: encrypt.path");
                    else if (flags[0] == "decrypt")
                        Console.WriteLine("Incorrect Arguments: decrypt.path.key");
                    else if (flags[0] == "E-string")
                        Console.WriteLine("Incorrect Arguments: E-string");
                    else if (flags[0] == "D-string")
                        Console.WriteLine("Incorrect Arguments: D-string.key");
                    else if (flags[0] == "alpha")
                        Console.WriteLine("Incorrect Arguments: alpha.create/load/reset.path.rand(bool; only used if creating)");
                    else if (flags[0] == "E-file")
                        Console.WriteLine("Incorrect Arguments: E-file.path.key     //The path needs a file extention marked as: hello>txt instead of hello.txt");
                    else if (flags[0] == "D-file")
                        Console.WriteLine("Incorrect Arguments: D-file.path.key     //The path needs a file extention marked as: hello>txt instead of hello.txt");
                    else if (flags[0] == "E-image")
                        Console.WriteLine("Incorrect Arguments: E-image.imagePath.resultPath.key     //imagePath must be marked with an extention. Ex: dog>png");
                    else if (flags[0] == "D-image")
                        Console.WriteLine("Incorrect Arguments: D-image.encryptedPath.outputImagePath.key");
                    Console.ReadKey();
                }

            }
        }

        /// <summary>
        /// Rewrites a plain text file in place, shifting each character forward by key along alpha,
        /// after the user confirms. DecryptFile with the same key and order restores it.
        /// </summary>
        public void EncryptFile(string filePath, int key)
        {
            Console.Clear();
            Console.WriteLine("Are you sure that you want to modify the contents of this file? (yes/no)");
            string yesNo = Console.ReadLine();
            // Any answer other than 'yes', in any letter case, returns without touching the file.
            if (yesNo.ToLower() != "yes")
                return;
            if (File.Exists(config.defaultPath + filePath))
            {
              // Brings the key into 0..95: 200 becomes 10 and -3 becomes 92, while 95 stays as it
              // is and, after the wrap below, acts like 0.
              while (key > 95)
                    key -= 95;
              while (key < 0)
                    key += 95;
                // Each line is enciphered separately, so the line structure of the file is kept.
                string[] lines = File.ReadAllLines(config.defaultPath + filePath);
                string[] results = new string[lines.Length];
                for (int j = 0; j < lines.Length; j++)
                {
                    char currentCharacter = '0';

                    for (int x = 0; x < alpha.Length; x++)
                    {
                        results[j] = "";
                        string line = lines[j];
                        for (int i = 0; i < line.Length; i++)
                        {
                            currentCharacter = line[i];
                            int index = Array.IndexOf(alpha, currentCharacter);
                            // num = (index + key) mod 95: index 90 with key 10 gives 100, reduced
                            // to 5; index 0 with key 0 gives 0, raised to 95, then reduced back to
                            // 0.
                            int num = index + key;
                            if (num <= 0)
                                num += 95;
                            if (num >= 95)
                                num -= 95;
                            // Characters not found in alpha, such as a tab with the default order,
                            // are copied unchanged, so they also come back unchanged on
                            // decryption.
                            results[j] += index < 0 ? currentCharacter : alpha[num];
                        }
                    }
                }
                // Overwrites the original file with the enciphered lines.
                File.WriteAllLines(config.defaultPath + filePath, results);
                Console.WriteLine("File at: " + config.defaultPath + filePath + "  has been successfully encrypted");
                Console.ReadKey();
            }
            else
            {
                Console.WriteLine("File not found");
                Console.ReadKey();
            }
        }

        /// <summary>
        /// Reads lines until '/finish', asks for an integer key and enciphers the lines as
        /// EncryptFile does. It then either serializes them as a CryptFile or, when isTemp is true,
        /// only shows them.
        /// </summary>
        public void Encrypt(string filePath, bool isTemp)
        {
            filePath = instance.config.defaultPath + filePath;
            List<string> textInput = new List<string>();
            Console.Clear();
            Console.WriteLine("Use /finish on a blank line when done. Input Text:");

            while(true)
            {
                string line = Console.ReadLine();

                // The terminator must be the whole line and is not kept; a blank line is stored as
                // an empty entry.
                if (line == "/finish")
                    break;
                textInput.Add(line);
            }

            while(true)
            {
                Console.Clear();
                Console.WriteLine("Key:");
                int key;
                // The key prompt repeats until the input parses as an int; the text already
                // entered is kept.
                if(int.TryParse(Console.ReadLine(), out key))
                {
                    while (key > 95)
                        key -= 95;
                    while (key < 0)
                        key += 95;
                    string[] lines = textInput.ToArray();
                    string[] results = new string[lines.Length];
                    for(int j = 0; j < lines.Length; j++)
                    {
                        char currentCharacter = '0';

                        for (int x = 0; x < alpha.Length; x++)
                        {
                            results[j] = "";
                            string line = lines[j];
                            for (int i = 0; i < line.Length; i++)
                            {
                                currentCharacter = line[i];
                                int index = Array.IndexOf(alpha, currentCharacter);
                                int num = index + key;
                                if (num <= 0)
                                    num += 95;
                                if (num >= 95)
                                    num -= 95;
                                results[j] += index < 0 ? currentCharacter : alpha[num];
                            }
                        }
                    }

                    if (!isTemp)
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        // filePath already carries the default path prefix; '.crypt' is added
                        // here, matching what Decrypt looks for.
                        FileStream stream = File.Open(filePath + ".crypt", FileMode.OpenOrCreate);
                        CryptFile file = new CryptFile(results);
                        formatter.Serialize(stream, file);
                        stream.Close();

                        Console.WriteLine("File Encrypted at the path: " + filePath);
                    }
                    else 
                        Console.WriteLine("Press any key to reveal code!");
                    // For a saved file, the cipher text is shown only if the next key pressed is
                    // D, in either case; in temp mode any key shows it.
                    if ((Console.ReadKey().KeyChar.ToString().ToUpper() == "D") | isTemp)
                    {
                        Console.Clear();
                        for (int i = 0; i < results.Length; i++)
                            Console.WriteLine(results[i]);
                        Console.ReadKey();
                    }
                    break;
                }
                else
                {
                    Console.WriteLine("Key must be an intager");
                    Console.ReadKey();
                }
            }
        }

        /// <summary>
        /// The inverse of EncryptFile: the same confirmation, key range and wrap, but each
        /// character is shifted back by key.
        /// </summary>
        public void DecryptFile(string filePath, int key)
        {
            Console.Clear();
            Console.WriteLine("Are you sure that you want to modify the contents of this file? (yes/no)");
            string yesNo = Console.ReadLine();
            if (yesNo.ToLower() != "yes")
                return;
            if (File.Exists(config.defaultPath + filePath))
            {
                while (key > 95)
                    key -= 95;
                while (key < 0)
                    key += 95;
                string[] lines = File.ReadAllLines(config.defaultPath + filePath);
                string[] results = new string[lines.Length];
                for (int j = 0; j < lines.Length; j++)
                {
                    char currentCharacter = '0';

                    for (int x = 0; x < alpha.Length; x++)
                    {
                        results[j] = "";
                        string line = lines[j];
                        for (int i = 0; i < line.Length; i++)
                        {
                            currentCharacter = line[i];
                            int index = Array.IndexOf(alpha, currentCharacter);
                            // num = (index - key) mod 95: index 3 with key 10 gives -7, raised to
                            // 88; EncryptFile maps 88 with key 10 to 98, reduced to 3.
                            int num = index - key;
                            if (num <= 0)
                                num += 95;
                            if (num >= 95)
                                num -= 95;
                            results[j] += index < 0 ? currentCharacter : alpha[num];
                        }
                    }
                }
                File.WriteAllLines(config.defaultPath + filePath, results);
                Console.WriteLine("File at: " + config.defaultPath + filePath + "  has been successfully decrypted");
                Console.ReadKey();
            }
            else
            {
                Console.WriteLine("File not found");
                Console.ReadKey();
            }
        }

        /// <summary>
        /// Deciphers either a '.crypt' file written by Encrypt or, when isTemp is true, lines
        /// pasted into the console, and prints the result without saving it.
        /// </summary>
        public void Decrypt(string filePath, int key, bool isTemp)
        {
            filePath = instance.config.defaultPath + filePath;
            while (key > 95)
                key -= 95;
            while (key < 0)
                key += 95;
            // Temp mode skips the existence check because its input comes from the console.
            if (File.Exists(filePath + ".crypt") | isTemp)
            {
                string[] lines;

                if (!isTemp)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new AllowedTypesBinder();
                    FileStream stream = File.Open(filePath + ".crypt", FileMode.Open);
                    CryptFile file;
                    try
                    {
                        // A file from E-image holds an Image, which the binder allows, so the cast
                        // fails with InvalidCastException and the user is pointed to D-image;
                        // types outside the binder's list fail with SerializationException.
                        file = (CryptFile)formatter.Deserialize(stream);
                    }
                    catch (Exception e) when (e is InvalidCastException || e is SerializationException)
                    {
                        stream.Close();
                        Console.WriteLine("The encrypted file that you are trying to decrypt is not text. Please use D-image for an image file!");
                        Console.ReadKey();
                        return;
                    }
                    stream.Close();

                    lines = file.lines;
                }
                else 
                {
                    List<string> lineList = new List<string>();

                    Console.Clear();
                    Console.WriteLine("Use /finish on a blank line when done. Input Text:");

                    while (true)
                    {
                        string line = Console.ReadLine();

                        if (line == "/finish")
                            break;
                        lineList.Add(line);
                    }

                    lines = lineList.ToArray();
                }


                string[] results = new string[lines.Length];
                for (int j = 0; j < lines.Length; j++)
                {
                    char currentCharacter = '0';

                    for (int x = 0; x < alpha.Length; x++)
                    {
                        results[j] = "";
                        string line = lines[j];
                        for (int i = 0; i < line.Length; i++)
                        {
                            currentCharacter = line[i];
                            int index = Array.IndexOf(alpha, currentCharacter);
                            // The same backward shift as DecryptFile; the key was reduced to 0..95
                            // at the top of the method.
                            int num = index - key;
                            if (num <= 0)
                                num += 95;
                            if (num >= 95)
                                num -= 95;
                            results[j] += index < 0 ? currentCharacter : alpha[num];
                        }
                    }
                }

                Console.Clear();

                for (int i = 0; i < results.Length; i++)
                    Console.WriteLine(results[i]);
                Console.ReadKey();
            }
            else
            {
                Console.WriteLine("No file with the path: " + filePath);
                Console.ReadKey();
            }
        }

        /// <summary>
        /// Prints every release note from a fresh Logs, newest first.
        /// </summary>
        public void DisplayChangeLog ()
        {
            Console.Clear();
            Console.WriteLine("Current Version: " + version);
            Console.WriteLine("Change Log");
            Console.WriteLine("");

            Logs log = new Logs();
            // RegisterLogs has to run before the loop, or each entry's data is null.
            log.RegisterLogs();
            for (int i = log.updates.Length - 1; i >= 0; i--)
            {
                // The last slot is the newest release, so it is printed first in bright green and
                // the older ones in dark green.
                if (i == log.updates.Length - 1)
                    Console.ForegroundColor = ConsoleColor.Green;
                else
                    Console.ForegroundColor = ConsoleColor.DarkGreen;
                Console.WriteLine("Version " + log.updates[i].version);

                for (int j = 0; j < log.updates[i].data.Length; j++)
                {
                    Console.WriteLine(log.updates[i].data[j]);
                }
                Console.WriteLine("");
                Console.WriteLine("");
            }
            Console.ResetColor();
            // Scrolls the window back to the top so the newest entry is visible after the long
            // output.
            Console.SetWindowPosition(0, 0);

            Console.ReadKey();
        }

        /// <summary>
        /// Makes a saved order the active alphabet for this session only; it is not written to
        /// config.EV.
        /// </summary>
        public void LoadAlpha(string path)
        {
            path = instance.config.defaultPath + path;
            if (File.Exists(path + ".alpha"))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new AllowedTypesBinder();
                FileStream stream = File.Open(path + ".alpha", FileMode.Open);
                AlphaFile file = (AlphaFile)formatter.Deserialize(stream);
                // The wrap arithmetic in the cipher methods assumes the loaded order has 95
                // characters.
                this.alpha = file.customAlpha;
                stream.Close();
                Console.WriteLine(file.name + " Alphabet file found and loaded. Use alpha.reset to return to the default!");
                Console.ReadKey();
            }
            else
            {
                Console.WriteLine("File not found.");
                Console.ReadKey();
            }
        }

        /// <summary>
        /// Returns a uniform index in 0..max-1 by rejection: values at or above the largest
        /// multiple of max that fits in a uint are redrawn. For max 95, uint.MaxValue % 95 is 5, so
        /// limit is 4294967290 and only the top six values are redrawn. max must be positive.
        /// </summary>
        static int NextIndex(RandomNumberGenerator rng, int max)
        {
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint value;
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)max);
        }

        /// <summary>
        /// Builds a new order, either a random permutation of defaultAlpha or one typed by the
        /// user, and saves it with a name to path plus '.alpha' under the default path.
        /// </summary>
        public void CreateAlpha(string path, bool rand)
        {
            path = instance.config.defaultPath + path;
            Console.Clear();
            Console.WriteLine("Input new alphabet name:");
            string name = Console.ReadLine();
            char[] customAlpha = new char[95];
            if (rand)
            {
                List<char> chars = new List<char>();
                List<char> ran = new List<char>();
                for (int i = 0; i < defaultAlpha.Length; i++)
                    chars.Add(defaultAlpha[i]);
                // RandomNumberGenerator supplies the random bytes that NextIndex turns into
                // indexes.
                RandomNumberGenerator r = RandomNumberGenerator.Create();
                // Draws without replacement: each pass picks a random remaining character and
                // removes it, so the pool shrinks from 95 to 1, and the last call, with max 1,
                // always returns 0.
                for(int i = 0; i < defaultAlpha.Length; i++)
                {
                    int num = NextIndex(r, chars.Count);
                    ran.Add(chars[num]);
                    chars.Remove(chars[num]);
                }
                customAlpha = ran.ToArray();
            }
            else
            {
                while (true)
                {
                    Console.Clear();
                    Console.WriteLine("You need to write all 95 characters, including caps & a space, but the more random the placement the better the encryption");
                    Console.WriteLine("Write all 95 letters in a row like this:");
                    Console.WriteLine("'\\04 59AB()-_abcCDEF678GHI123NOPUVWXYZ`~!@#$JKLM%^&*defghijklmnopvwxyz=+{[]};QRST|\":,<qrstu>./?");
                    customAlpha = Console.ReadLine().ToCharArray();

                    // Input is accepted only with exactly 95 characters and no repeats; otherwise
                    // the instructions are shown again.
                    if (customAlpha.Length == 95 && new HashSet<char>(customAlpha).Count == 95)
                        break;
                }

            }

            BinaryFormatter formatter = new BinaryFormatter();
            // The alphabet is written to path plus '.alpha', the name that LoadAlpha and the
            // config menu look for.
            FileStream stream = File.Open(path + ".alpha", FileMode.OpenOrCreate);
            AlphaFile file = new AlphaFile(customAlpha, name);
            formatter.Serialize(stream, file);
            stream.Close();

            Console.WriteLine("A new alphabet named: " + name + " has been created with the Path: " + path);
            Console.ReadKey();
        }
    }
}
