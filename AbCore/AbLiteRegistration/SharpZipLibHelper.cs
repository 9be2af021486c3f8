using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace AbLiteRegistration
{
    /// <summary>
    /// Keeps a text in a password-protected (AES-256) zip file of one entry, as UTF-8.
    /// </summary>
    public static class SharpZipLibHelper
    {
        public static void WriteTextToZipFile(string content, string fileNameInZip, string password, string zipFilePath)
        {
            // No byte order mark, so the entry holds the text's bytes only.
            byte[] data = new UTF8Encoding(false).GetBytes(content);
            // File.Create replaces any existing file at that path.
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipFilePath)))
            {
                // Set before PutNextEntry, because the entry is encrypted as it is written.
                zipStream.Password = password;
                // AES needs the password set above. Reading back takes the same password.
                zipStream.PutNextEntry(new ZipEntry(fileNameInZip) { AESKeySize = 256 });
                zipStream.Write(data, 0, data.Length);
                zipStream.CloseEntry();
            }
        }

        public static string GetZippedTextFileAsString(string fileNameInZip, string password, string zipFilePath)
        {
            using (ZipFile zipFile = new ZipFile(zipFilePath))
            {
                zipFile.Password = password;
                using (StreamReader reader = new StreamReader(zipFile.GetInputStream(zipFile.GetEntry(fileNameInZip)), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
