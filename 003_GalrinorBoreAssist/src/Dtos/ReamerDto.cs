/*
 * Describes one reamer option by id, name, diameter and its front and rear connections, and keeps
 * Enabled as text.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    public class ReamerDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Reamer { get; set; }
        public string Diameter { get; set; }
        public string Frontconnection { get; set; }
        public string RearConnection { get; set; }
        public string Enabled { get; set; }
    }
}
