/*
 * Text note placed at a map Location; each new one gets a fresh Guid Id.
 */
using System;

namespace Galrinor.BoreAssist.Models
{
    public class Annotation
    {
        public Location Location { get; set; }
        public string Text {get;set;}
        public Guid Id { get; set; }

        public Annotation()
        {
            Id = Guid.NewGuid();
        }
    }
}
