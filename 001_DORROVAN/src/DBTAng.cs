/*
 * Holds a design angle that is either a specified value in radians or one of the keyword kinds:
 * unspecified, link-next or link-previous. Text is matched case-insensitively against the keywords
 * and is otherwise parsed as degrees. Implicit conversions let a double or a type be used where an
 * angle is expected.
 */
using System;

namespace DORROVAN
{
    public struct DBTAng
    {
        /// <summary>
        /// A keyword becomes a keyword-typed angle through the implicit conversion; any other text
        /// must parse as a number of degrees, or a DORROVANException is thrown.
        /// </summary>
        public static DBTAng FromTextDeg(string text)
        {
            var typeAng = TypeFromText(text);
            if (typeAng != DBTAngType.Spec)
            {
                return typeAng;
            }
            else
            {
                return ValFromText(text);
            }
        }

        public static implicit operator DBTAng(double ang) => new DBTAng(ang);
        public static implicit operator DBTAng(DBTAngType type) => new DBTAng(type);

        public DBTAng(double ang)
        {
            Ang = ang;
            Type = DBTAngType.Spec;
        }

        /// <summary>
        /// Keyword angles carry NaN as their value; a specified angle must be made with the double
        /// constructor.
        /// </summary>
        public DBTAng(DBTAngType type)
        {
            if (type == DBTAngType.Spec)
            {
                throw new DORROVANException("DBTAng.DBTAng: Cannot create 'specified' angle without value");
            }

            Ang = double.NaN;
            Type = type;
        }

        public double Ang { get; }
        public DBTAngType Type { get; }

        /// <summary>
        /// True for either of the two linking kinds.
        /// </summary>
        public bool CkLink => Type == DBTAngType.LinkNext || Type == DBTAngType.LinkPrev;

        public override bool Equals(object obj)
        {
            if (obj is null) { return false; }
            // Rejects other types before the unboxing cast, so comparing with anything but a
            // DBTAng returns false.
            if (obj.GetType() != GetType()) { return false; }
            var ang = (DBTAng)obj;
            return ang == this;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + Ang.GetHashCode();
                hash = hash * 23 + Type.GetHashCode();
                return hash;
            }
        }

        public static bool operator ==(DBTAng angL, DBTAng angR)
            => angL.Ang.Equals(angR.Ang) && angL.Type == angR.Type;

        public static bool operator !=(DBTAng angL, DBTAng angR)
            => !(angL == angR);

        private static DBTAngType TypeFromText(string text)
        {
            // ToUpper makes keyword matching case-insensitive: "linknext" and "LinkNext" both
            // match.
            var ctext = text.ToUpper();
            switch (ctext)
            {
                case "UNSPEC":
                    return DBTAngType.Unspec;
                case "LINKNEXT":
                    return DBTAngType.LinkNext;
                case "LINKPREV":
                    return DBTAngType.LinkPrev;
                default:
                    return DBTAngType.Spec;
            }
        }

        private static double ValFromText(string text)
        {
            // Keyword text yields 0.0 here, though FromTextDeg never passes keyword text to this
            // method.
            if (TypeFromText(text) != DBTAngType.Spec)
            {
                return 0.0;
            }
            // double.TryParse follows the current culture's number format.
            if (!double.TryParse(text, out double deg))
            {
                throw new DORROVANException($"ValFromText: Invalid angle '{text}'");
            }
            return DORROVANMath.RadFromDeg(deg);
        }
    }
}
