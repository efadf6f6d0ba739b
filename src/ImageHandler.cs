/*
 * Turns an image file into a serialized record and back. EncryptImage decodes the picture,
 * re-encodes it as BMP bytes in memory, and serializes those bytes with a display name and the key
 * into a '.crypt' file. DecryptImage reads that record through AllowedTypesBinder, compares the
 * stored key with the one given, and on a match writes the bytes out as a PNG. Both methods prefix
 * their paths with Program.instance.config.defaultPath.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;

namespace TordaTia
{
    public class ImageHandler
    {
        public void EncryptImage(string imagePath, string resultPath, int key)
        {
            Console.Clear();
            // The existence check uses the prefixed path before imagePath itself is reassigned on
            // the next line.
            if (File.Exists(Program.instance.config.defaultPath + imagePath))
            {
                imagePath = Program.instance.config.defaultPath + imagePath;
                resultPath = Program.instance.config.defaultPath + resultPath;
                Console.WriteLine("Image Name (Used as a reference for decryption)");
                string name = Console.ReadLine();

                Console.WriteLine("Do you want to delete the original photo after encryption? (yes/no)");
                bool del = false;
                if (Console.ReadLine().ToLower() == "yes")
                    del = true;

                Console.Clear();
                Bitmap b = new Bitmap(imagePath);
                MemoryStream ms = new MemoryStream();
                b.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                byte[] imgBytes = ms.ToArray();

                ms.Close();
                // The Bitmap keeps its source file locked until it is disposed, so disposing it
                // here lets the optional File.Delete below succeed.
                b.Dispose();

                //Convert and save this as a encrypted file

                BinaryFormatter formatter = new BinaryFormatter();
                FileStream stream = File.Open(resultPath + ".crypt", FileMode.OpenOrCreate);
                // The BMP bytes are stored unchanged; the key is kept beside them and is only
                // compared during decryption.
                formatter.Serialize(stream, new Image(name, imgBytes, key));
                stream.Close();

                Console.WriteLine("Image at: " + imagePath + "  has been successfully encrypted");
                Console.WriteLine("at: " + resultPath);
                if (del)
                    File.Delete(imagePath);
                Console.ReadKey();
            }
            else
            {
                Console.WriteLine("File not found");
                Console.ReadKey();
            }
        }

        public void DecryptImage (string filePath, string outputPath, int key)
        {
            filePath = Program.instance.config.defaultPath + filePath;
            outputPath = Program.instance.config.defaultPath + outputPath;
            Console.Clear();
            // Both paths were already prefixed above and '.crypt' is appended here, so callers
            // pass names without that extension.
            if (File.Exists(filePath + ".crypt"))
            {
                bool del = false;
                Console.WriteLine("Would you like to delete the encrypted image file after decryption? (yes/no)");
                if (Console.ReadLine().ToLower() == "yes")
                    del = true;

                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new AllowedTypesBinder();
                FileStream stream = File.Open(filePath + ".crypt", FileMode.Open);
                Image file;
                try
                {
                   // A SerializationException comes from the binder or a damaged stream; an
                   // InvalidCastException means a text CryptFile was found instead of an Image.
                   file = (Image)formatter.Deserialize(stream);
                }
                catch(Exception e) when (e is InvalidCastException || e is SerializationException)
                {
                    stream.Close();
                    Console.WriteLine("The encrypted file that you are trying to decrypt is not an image. Please select a valid image file!");
                    Console.ReadKey();
                    return;
                }
                stream.Close();

                int fileKey = file.key;
                byte[] imgBytes = file.image;
                string name = file.name;

                // A wrong key writes nothing and leaves the encrypted file in place, even if
                // deletion was requested.
                if (fileKey != key)
                {
                    Console.Clear();
                    Console.WriteLine("Unusable Byte Array: Resulting image was unable to be restored. This could be due to an incorrect key.");
                    Console.ReadKey();
                }
                else 
                {
                    MemoryStream ms = new MemoryStream(imgBytes);
                    // Fully qualified because the serializable Image class in this namespace hides
                    // System.Drawing.Image.
                    System.Drawing.Image i = System.Drawing.Image.FromStream(ms);
                    i.Save(outputPath + ".png", System.Drawing.Imaging.ImageFormat.Png);
                    i.Dispose();
                    // The memory stream is closed only after the image is disposed, since an image
                    // created by FromStream needs its stream for its whole lifetime.
                    ms.Close();

                    if (del)
                        File.Delete(filePath + ".crypt");
                    Console.Clear();
                    Console.WriteLine(name + " Image at: " + filePath + "  has been successfully decrypted");
                    Console.WriteLine("at: " + outputPath);
                    Console.ReadLine();
                }
            }
            else
            {
                Console.WriteLine("File not found");
                Console.ReadKey();
            }
        }
    }

    /// <summary>
    /// Record written by EncryptImage: a display name, the BMP bytes and the key they were saved
    /// with.
    /// </summary>
    [Serializable]
    public class Image
    {
        public string name;
        public byte[] image;
        public int key;

        public Image (string name, byte[] imageBitmap, int key)
        {
            this.name = name;
            this.image = imageBitmap;
            this.key = key;
        }
    }
}
