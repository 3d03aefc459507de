/*
 * Plain container for a finish record: five strings and a nullable timestamp, with no checks, so
 * any value may be null.
 */
using System;
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Models
{
    public class FinalizeData
    {
        public string Status { get; set; }
        public string Operator { get; set; }
        public string Link { get; set; }
        public DateTime? DateTime { get; set; }
        public string RodFoot { get; set; }
        public string Notes { get; set; }
    }
}
