/*
 * Holds a single array of language strings.
 */
using System;
using Bravavia.Serializable;

namespace Bravavia.Serializable
{
    public class Language
    {
        public string[] language;
    }
}
