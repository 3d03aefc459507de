/*
 * An internal Exception subtype with no added members, so only its type tells it apart.
 */
using System;

namespace Galrinor.BoreAssist.Exceptions
{
    class InvalidTopographyException : Exception
    {
    }
}
