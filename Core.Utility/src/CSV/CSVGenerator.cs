using System.IO;
using System.Text;
using System.Threading.Tasks;
using Core.Utility.Extentions;
using PCLStorage;

namespace Core.Utility.CSV
{
    /// <summary>
    /// Writes a CSVModel to a report file and returns the file's path.
    /// </summary>
    public static class CSVGenerator
    {
        /// <summary>
        /// The file is named fileName (special characters replaced) + ".csv" and replaces any
        /// earlier report of that name. As for PDF reports, Android apps targeting SDK 30 or later
        /// write into the app's own directory and other platforms into the report folder. Returns
        /// null when no file could be created.
        /// </summary>
        public static async Task<string> GetCSVFileAsyncAndFilePath(string fileName, CSVModel csvModel)
        {
            var name = fileName.ReplaceSpecialCharacters() + ".csv";
            var content = GetCSVContent(csvModel);

            if (DeviceManager.IsAndroid && AppInfoHelper.TargetSDKVersion >= 30)
            {
                using (var fileStream = FileManager.CreateFileAtAppDirectory(name))
                {
                    // The stream opens without truncating, so an older, longer report is cut off.
                    fileStream.SetLength(0);
                    var bytes = Encoding.UTF8.GetBytes(content);
                    await fileStream.WriteAsync(bytes, 0, bytes.Length);
                    return fileStream.Name;
                }
            }

            IFolder reportFolder = await FileManager.GetSmartRockReportFolderAsync();
            if (reportFolder == null)
            {
                return null;
            }

            IFile file = await FileManager.RegenerateFileAsync(reportFolder, name);
            using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                var bytes = Encoding.UTF8.GetBytes(content);
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
            return file.Path;
        }

        static string GetCSVContent(CSVModel csvModel)
        {
            var builder = new StringBuilder();

            if (!string.IsNullOrEmpty(csvModel.Title))
            {
                builder.AppendLine(csvModel.Title);
            }

            if (csvModel.Descriptions != null)
            {
                foreach (var description in csvModel.Descriptions)
                {
                    builder.AppendLine(description.Title + "," + description.Value);
                }
            }

            builder.AppendLine();

            if (!string.IsNullOrEmpty(csvModel.DataHeader))
            {
                builder.AppendLine(csvModel.DataHeader);
            }

            if (csvModel.DataRecords != null)
            {
                foreach (var record in csvModel.DataRecords)
                {
                    builder.AppendLine(record);
                }
            }

            if (csvModel.Footers != null && csvModel.Footers.Count > 0)
            {
                builder.AppendLine();
                foreach (var footer in csvModel.Footers)
                {
                    builder.AppendLine(footer);
                }
            }

            return builder.ToString();
        }
    }
}
