/*
 * Copies IML lookup files to a destination folder, keeping only the media types one platform uses.
 * CommonMedia.iml goes through the flat 18-byte CommonMediaFile format and is filtered against a
 * type set. Every other file is parsed by the PC or mobile IMLFileReader and rewritten by
 * LookupFileWriter's static Write as an IML4 file. Each reader holds its own type filter and also
 * adds the shared image, SIL, TAR, PDF and MPD types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelvoVel;
using QuaviTix;

namespace Lanvania.BuildTools
{
    /// <summary>
    /// This class takes unsplit IML files and splits them per platform.
    /// </summary>
    public class SplitIML
    {
        private readonly IFile _file;
        private readonly IDirectory _directory;

        /// <summary>
        /// Types kept for PC output; because IMLFileReader adds the common types, PC output also
        /// keeps MPD.
        /// </summary>
        readonly IMLFileReader PcReader = new IMLFileReader(new List<CompressionType>
        {
            CompressionType.OGG,
            CompressionType.OGV,
            CompressionType.SAB,
            CompressionType.MAB,
            CompressionType.NAB,
            CompressionType.WPAB,
            CompressionType.OAB
        });

        readonly IMLFileReader MobileReader = new IMLFileReader(new List<CompressionType>
        {
            CompressionType.MP3,
            CompressionType.MP4,
            CompressionType.WAB,
            CompressionType.IAB,
            CompressionType.AAB,
            CompressionType.MPD  //the fallback video compression type for ios
        });

        public SplitIML(IFile file, IDirectory directory)
        {
            _file = file;
            _directory = directory;
        }


        public void SplitIMLFiles(string sourceFolder, string destinationFolder, Platform platform)
        {
            // Only bare names are kept so they can be joined onto both folders; e.g. "Farm.iml" is
            // read from sourceFolder/Farm.iml and written to destinationFolder/Farm.iml.bytes.
            foreach (var file in _directory.GetFiles(sourceFolder, "*.iml").Select(Path.GetFileName))
            {
                var sourceFile = sourceFolder + "/" + file;
                // With no destination folder the name is null, and nothing is then written.
                var destinationFile = destinationFolder == null ? null : destinationFolder + "/" + file + ".bytes";

                // Exact, case-sensitive match; the common media file has no IML header, so it
                // cannot be parsed like the others.
                if (file == "CommonMedia.iml")
                {
                    SplitCommonMediaFile(sourceFile, destinationFile, platform);
                }
                else
                {
                    SplitFile(sourceFile, destinationFile, platform);
                }
            }
        }

        public void SplitFile(string srcFileName, string destFileName, Platform platform)
        {
            // Repeats the routing so that direct callers of SplitFile also get the common media
            // format handled.
            if (srcFileName.EndsWith("CommonMedia.iml"))
            {
                SplitCommonMediaFile(srcFileName, destFileName, platform);
                return;
            }

            try
            {
                if (destFileName != null)
                {
                    // Any existing destination is deleted before it is opened for writing.
                    _file.Delete(destFileName);

                    using (var sourceStream = _file.OpenRead(srcFileName))
                    {
                        using (var binaryWriter = new BinaryWriter(_file.OpenWrite(destFileName)))
                        {
                            IEnumerable<ImlEntry> mediaLookupRecords;

                            short[] completedDatasets;

                            if (platform == Platform.PC)
                            {
                                // keepOpenStream is true so the first reader leaves sourceStream
                                // open for the second read; each read seeks back to the start
                                // itself.
                                completedDatasets = PcReader.RetrieveCompletedDatasetsFromIML(sourceStream, true);
                                // Keeps every language in the reader's list, and entries with no
                                // language as well.
                                mediaLookupRecords = PcReader.ReadIMLFileForPowershellAllLanguages(sourceStream, true);
                            }
                            else
                            {
                                completedDatasets = MobileReader.RetrieveCompletedDatasetsFromIML(sourceStream, true);
                                mediaLookupRecords = MobileReader.ReadIMLFileForPowershellAllLanguages(sourceStream, true);
                            }

                            LookupFileWriter.Write(binaryWriter, completedDatasets, mediaLookupRecords);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Wraps any failure with the source file name and keeps the original as the inner
                // exception.
                throw new Exception("Failed to split IML file " + srcFileName, e);
            }
        }

        public void SplitCommonMediaFile(string srcFileName, string destFileName, Platform platform)
        {
            // Images and silent audio are kept on every platform; the platform then adds its own
            // audio and video types.
            var types = new HashSet<CompressionType>
            {
                CompressionType.PNG,
                CompressionType.JPG,
                CompressionType.SIL
            };

            if (platform == Platform.PC)
            {
                types.Add(CompressionType.OGG);
                types.Add(CompressionType.OGV);
            }
            else
            {
                types.Add(CompressionType.MP3);
                types.Add(CompressionType.MP4);
                types.Add(CompressionType.MPD);
            }

            SplitCommonMediaFile(srcFileName, destFileName, types);
        }


        protected void SplitCommonMediaFile(string srcFileName, string destFileName, HashSet<CompressionType> types)
        {
            // As in SplitFile, no destination file means nothing is written.
            if (destFileName == null)
            {
                return;
            }

            // Opens files through System.IO.File rather than the injected IFile; File.Create
            // truncates an existing destination.
            using (var binaryReader = new BinaryReader(File.OpenRead(srcFileName)))
            using (var binaryWriter = new BinaryWriter(File.Create(destFileName)))
            {
                // The filter is lazy and runs while Write enumerates, so it has to stay inside
                // these using blocks.
                var medias = CommonMediaFile.Read(binaryReader).Where(record => types.Contains(record.CompressionType));

                CommonMediaFile.Write(medias, binaryWriter);
            }
        }
    }
}
