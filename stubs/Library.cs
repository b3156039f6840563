// Stand-in for the maker's Melsabex.Library library, which can't be had here.
using System;

namespace Melsabex.Library
{
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {

        }
    }
}
