/*
 * A map marker with location, title, comment and colour; each new instance gets a fresh Guid id
 * and starts out yellow.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Models
{
    public class Pinpoint
    {
        public Location Location { get; set; }

        public string Title { get; set; }

        public Color Color { get; set; }

        public Guid Id { get; private set; }

        public Pinpoint()
        {
            Id = Guid.NewGuid();
            Color = Color.Yellow;
        }

        public string Comment { get; set; }
    }
}
