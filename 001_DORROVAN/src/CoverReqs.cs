/*
 * Holds a cover requirement as two non-empty ranges: the X span where it applies and the Y span
 * where the bore's position is acceptable. Ck compares an actual Y range against the acceptance
 * span and does not read RgXApply.
 */
using System;

namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Requirement for covering
    /// </summary>
    /// 
    /// <remarks>
    /// Range of applicability is represented in X.  Acceptance range is represented
    /// in Y.  End of bore is Z=0.  Only one direction of X (positive or negative) is
    /// considered.
    /// </remarks>
    
    public class CoverReqs
    {
        /// <summary>
        /// Sets requirements
        /// </summary>
        /// <param name="rgXApply">Range of X distance for which requirement applies</param>
        /// <param name="rgYAccept">Range of Y distance for which cover is acceptable</param>
        
        public CoverReqs(NumRg rgXApply, NumRg rgYAccept)
        {
            // Both ranges must be non-empty.
            if (rgXApply.IsEmpty || rgYAccept.IsEmpty)
            {
                throw new DORROVANException("CoverReqs.CoverReqs: Range is empty");
            }

            RgXApply = rgXApply;
            RgYAccept = rgYAccept;
        }

        /// <summary>
        /// Gets range of X distance for which requirement applies
        /// </summary>
        
        public NumRg RgXApply
        {
            get;
        }

        /// <summary>
        /// Gets range of Y distance for which cover is acceptable
        /// </summary>
        
        public NumRg RgYAccept
        {
            get;
        }

        /// <summary>
        /// Checks whether covering is met based on actual X and Y ranges
        /// </summary>
        /// <param name="rgYAct">Actual range of Y distance</param>
        /// <returns>Covering requirements are satisfied</returns>
        
        public bool Ck(NumRg rgYAct)
        {
            // Passes the actual Y range to NumRg.Contains on the acceptance range; the X span
            // plays no part in the check.
            return RgYAccept.Contains(rgYAct);
        }
    }
}
