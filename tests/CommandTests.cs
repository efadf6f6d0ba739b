/*
 * Runs the built program end to end as a separate Mono process, types commands into its standard
 * input and checks the printed output and the files left in a fresh temporary folder. The
 * constructor creates that folder and Dispose deletes it, so each test starts empty. Run adds a
 * final exit, closes input, reads everything printed, then requires the process to end within a
 * minute with code 0. Several tests make more than one Run call, so files written by one run
 * (crypt, alphabet and settings files) are read by the next.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace TordaTia.Tests
{
    // Runs TordaTia.exe under Mono as its users do: typed lines on standard input, ended by exit.
    // Under a pipe Mono's Console.ReadKey returns at once and Console.Clear does nothing.
    public class CommandTests : IDisposable
    {
        const string DefaultHello = "Njvvy(~y.vi";   // "Hello World" under the default alphabet and key 5
        /// <summary>
        /// The GUID in "N" form gives each test instance its own folder, so tests never see each
        /// other's files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "tordatia-" + Guid.NewGuid().ToString("N"));

        public CommandTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes subfolders the program made, such as vault.
            Directory.Delete(folder, true);
        }

        string Run(params string[] lines)
        {
            // The assembly path is quoted so that a path with spaces stays one argument to mono.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(CryptFile).Assembly.Location + "\"");
            // Relative names in commands, such as note or doc>txt, resolve inside the test folder.
            info.WorkingDirectory = folder;
            // Redirecting the standard streams requires UseShellExecute to be false.
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                foreach (string line in lines)
                    process.StandardInput.WriteLine(line);
                process.StandardInput.WriteLine("exit");
                // Closing input gives end of input, so the program cannot wait forever for more
                // typed lines.
                process.StandardInput.Close();
                // Output is read to its end before waiting, so a full output pipe cannot stall the
                // child; the output is then the failure message.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), output);
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        string InFolder(string name)
        {
            return Path.Combine(folder, name);
        }

        [Fact]
        public void EncryptWritesACryptFileThatDecryptReadsBackWithItsKeyOnly()
        {
            // After /finish ends the text, x is typed before 7; the second run decrypts the file
            // with key 7.
            Run("encrypt.note", "first\tline", "second: line!", "/finish", "x", "7");

            Assert.True(File.Exists(InFolder("note.crypt")));
            // One run collects five outcomes: right key, wrong key, missing file, too few parts
            // and a non-numeric key.
            string output = Run("decrypt.note.7", "decrypt.note.8", "decrypt.missing.7", "decrypt.note", "decrypt.note.x");
            Assert.Contains("first\tline\nsecond: line!\n", output);
            // A key one off from 7 does not give back the text, but the tab and newlines pass
            // through unchanged.
            Assert.Contains("ehqrs\tkhmd\nrdbnm*|4khmd~\n", output);
            Assert.Contains("No file with the path: missing", output);
            Assert.Contains("Incorrect Arguments: decrypt.path.key", output);
            Assert.Contains("The key must be an intager", output);
        }

        [Fact]
        public void StringsMakeAOneTimeRoundTrip()
        {
            // E-string reads its key after /finish, while D-string takes it inside the command.
            string output = Run("E-string", "Hello World", "/finish", "5", "D-string.5", DefaultHello, "/finish", "D-string.five");

            Assert.Contains(DefaultHello + "\n", output);
            Assert.Contains("Hello World\n", output);
            Assert.Contains("The key must be an intager", output);
        }

        [Fact]
        public void AlphabetsAreCreatedLoadedAndReset()
        {
            string reversed = @"?/.>utsrq<,"":|TSRQ;}][{+=zyxwvponmlkjihgfed*&^%MLKJ$#@!~`ZYXWVUPON321IHG876FEDCcba_-)(BA95 40\'";   // the default, backwards
            // With false, the alphabet is typed in; before the full reversal come a short line and
            // a line of the same length that begins with /.
            Run("alpha.create.rnd.true", "Random", "alpha.create.back.false", "Backwards", "too short", "/" + reversed.Substring(1), reversed);
            Assert.True(File.Exists(InFolder("rnd.alpha")));

            string random = Run("alpha.load.rnd", "E-string", "Hello World", "/finish", "5");
            Assert.Contains("Random Alphabet file found and loaded", random);
            // The alphabet made at random must not give the default ciphertext.
            Assert.DoesNotContain(DefaultHello, random);

            // The reversed alphabet turns the shift around: encrypting gives what decrypting gives under the default.
            string backwards = Run("alpha.load.back", "E-string", "Hello World", "/finish", "5", "alpha.reset", "E-string", "Hello World", "/finish", "5");
            Assert.Contains("F%ggj?Nj:gM\n", backwards);
            Assert.Contains(DefaultHello + "\n", backwards);

            // The empty last line is also sent to the program.
            string errors = Run("alpha.load.missing", "alpha.create.x.yes", "alpha.create.x", "alpha.other", "");
            Assert.Contains("File not found.", errors);
            Assert.Contains("Incorrect Arguments: alpha.create/load/reset", errors);
            Assert.Contains("Only use create, load or reset", errors);
        }

        [Fact]
        public void FilesAreRewrittenInPlaceAndBack()
        {
            // The text holds a tab, a newline and ö.
            File.WriteAllText(InFolder("doc.txt"), "alpha\tone\nline tw\u00f6\n");

            // > stands for the dot in the file name, because dots split the arguments; yes
            // confirms the rewrite.
            Run("E-file.doc>txt.12", "yes");
            // Tab, newline and ö come out as they went in.
            Assert.Equal("I{;yI\t}]v\n{z]vC9R\u00f6\n", File.ReadAllText(InFolder("doc.txt")));

            // Answering no leaves the file unchanged.
            Run("D-file.doc>txt.12", "no");
            Assert.Equal("I{;yI\t}]v\n{z]vC9R\u00f6\n", File.ReadAllText(InFolder("doc.txt")));

            string output = Run("D-file.doc>txt.12", "yes", "E-file.doc.12", "E-file.none>txt.12", "yes", "D-file.doc>txt.k");
            Assert.Equal("alpha\tone\nline tw\u00f6\n", File.ReadAllText(InFolder("doc.txt")));
            Assert.Contains("has been successfully decrypted", output);
            Assert.Contains("Incorrect Arguments: E-file.path.key", output);
            Assert.Contains("File not found", output);
            Assert.Contains("Key must be an intager", output);
        }

        [Fact]
        public void ImagesAreSealedIntoACryptFileAndRestoredWithTheirKey()
        {
            // Only one pixel is set; the others keep the bitmap's default colour.
            using (Bitmap picture = new Bitmap(3, 2))
            {
                picture.SetPixel(2, 1, Color.FromArgb(255, 200, 40, 90));
                picture.Save(InFolder("pic.png"), System.Drawing.Imaging.ImageFormat.Png);
            }

            // The command takes source image, crypt name, key, then the label Holiday and a no
            // answer.
            Run("E-image.pic>png.sealed.4", "Holiday", "no");
            Assert.True(File.Exists(InFolder("sealed.crypt")));

            // Key 3 fails on a file sealed with 4; a text crypt given to D-image and an image
            // crypt given to decrypt each give their own type error.
            string output = Run("D-image.sealed.back.3", "no", "D-image.sealed.back.4", "no", "", "encrypt.text", "a", "/finish", "1", "D-image.text.other.1", "no", "decrypt.sealed.4");
            Assert.Contains("Unusable Byte Array", output);
            Assert.Contains("Holiday Image at: sealed  has been successfully decrypted", output);
            Assert.Contains("is not an image", output);
            Assert.Contains("is not text", output);
            // PNG is lossless, so the restored pixel must match exactly.
            using (Bitmap back = new Bitmap(InFolder("back.png")))
            {
                Assert.Equal(new Size(3, 2), back.Size);
                Assert.Equal(Color.FromArgb(255, 200, 40, 90).ToArgb(), back.GetPixel(2, 1).ToArgb());
            }
        }

        [Fact]
        public void InformationCommandsPrintAndUnknownOnesAreNamed()
        {
            string output = Run("help", "changelog", "credits", "bogus");

            Assert.Contains("D-image.encryptedPath.outputImagePath.key", output);
            Assert.Contains("Version 3.1\n-Added credits", output);
            Assert.Contains("Version 2.0\n-Added support for making and loading custom alphabets", output);
            Assert.Contains("Lead EVERYTHING!!!!:", output);
            Assert.Contains("Unknown Command. Use help for a list of commands", output);
        }

        [Fact]
        public void ConfigKeepsTheDefaultPathAndAlphabetForTheNextStart()
        {
            // The vault folder is created before config points the default path at it.
            Directory.CreateDirectory(InFolder("vault"));
            // Inside config, commands run until exit; later relative names then land in vault, and
            // alpha.rnd makes that alphabet the default.
            string set = Run("config", "help", "defaultpath.vault", "exit", "encrypt.inside", "a secret", "/finish", "9", "decrypt.inside.9",
                "alpha.create.rnd.true", "Vaulted", "config", "alpha.rnd", "alpha.missing", "other", "exit");
            Assert.True(File.Exists(InFolder(Path.Combine("vault", "inside.crypt"))));
            Assert.True(File.Exists(InFolder(Path.Combine("vault", "rnd.alpha"))));
            Assert.Contains("a secret\n", set);
            Assert.Contains("defaultpath.path/reset", set);
            Assert.Contains("File does not exist", set);
            Assert.Contains("Unknown Command", set);

            // This is a new process, so the path and alphabet can only come from what the previous
            // run saved.
            string next = Run("E-string", "Hello World", "/finish", "5", "config", "defaultpath.reset", "alpha.reset", "exit",
                "E-string", "Hello World", "/finish", "5", "encrypt.outside", "b", "/finish", "3");
            Assert.Contains("Default Path:    vault" + Path.DirectorySeparatorChar + "\nDefault Alphabet:    Vaulted\n", next);
            // Only the output before the first Default Path: line is checked, so the later
            // default-alphabet result does not count.
            Assert.DoesNotContain(DefaultHello, next.Substring(0, next.IndexOf("Default Path:")));
            Assert.Contains(DefaultHello + "\n", next);
            // After defaultpath.reset, new files land in the test folder itself again.
            Assert.True(File.Exists(InFolder("outside.crypt")));
        }
    }
}
