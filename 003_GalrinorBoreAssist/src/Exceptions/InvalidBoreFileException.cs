/*
 * An Exception subtype with no members of its own, so only its type sets it apart.
 */
using System;

namespace Galrinor.BoreAssist.Exceptions
{
    public class InvalidBoreFileException : Exception
    {

    }
}
