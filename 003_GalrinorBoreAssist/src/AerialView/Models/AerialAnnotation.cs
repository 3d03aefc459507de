/*
 * Wraps one worksite annotation so the aerial view can delete it from the worksite or move it to a
 * new map point.
 */
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Models
{
    public class AerialAnnotation : IAerialSelectable
    {
        public Annotation Annotation;
        private Worksite _worksite;

        public AerialAnnotation(Annotation annotation, Worksite worksite)
        {
            Annotation = annotation;
            _worksite = worksite;
        }

        public void Remove()
        {
            _worksite.Annotations.Remove(Annotation);
        }

        /// <summary>
        /// Looks the annotation up by Id rather than by reference, then points the field at the
        /// list's instance. If no Id matches, nothing changes.
        /// </summary>
        public void Update(MapPoint mapPoint)
        {
            var target = _worksite.Annotations.FirstOrDefault(a => a.Id == Annotation.Id);
            if(target != null)
            {
                target.Location = new Location(mapPoint);
                Annotation = target;
            }
        }
    }
}
