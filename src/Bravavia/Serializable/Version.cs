/*
 * Pairs a platform with its current version string.
 */
using System;
using Bravavia.Serializable;

namespace Bravavia.Serializable
{
    public class Version
    {
        public string platform;
        public string currentVersion;
    }
}
