/*
 * Saves and loads a Worksite as text through an IFileSystem. Save serializes the worksite and
 * overwrites the whole file with that text, and Load reads the full file and deserializes it.
 */
using System.IO.Abstractions;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Serializers;

namespace Galrinor.BoreAssist.Repository.BorePlanRepository
{
    public class WorksiteRepository : IWorksiteRepository
    {
        private readonly IFileSystem _fileSystem;
        private WorksiteSerializer _serializer = new WorksiteSerializer();

        public WorksiteRepository(IFileSystem fileSystem = null)
        {
            // When no file system is passed in, the real disk is used; callers may substitute
            // another IFileSystem implementation.
            _fileSystem = fileSystem ?? new FileSystem();
        }

        public void Save(string filePath, Worksite worksite)
        {
            var data = _serializer.Serialize(worksite);
            _fileSystem.File.WriteAllText(filePath, data);
        }

        public Worksite Load(string filePath)
        {
            var json = _fileSystem.File.ReadAllText(filePath);
            return _serializer.Deserialize(json);
        }
    }
}
