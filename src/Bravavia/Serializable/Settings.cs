/*
 * Client settings: server host, zone and port, an emulator-check flag, per-platform quality
 * variants and the list of languages.
 */
using System;
using System.Collections.Generic;
using Bravavia.Serializable;

namespace Bravavia.Serializable
{
    public class Settings
    {
        public string host;
        public string zone;
        public int port;
        public bool checkEmulator;

        public PlatformSettings androidSettings;
        public PlatformSettings iosSettings;

        public List<string> languages;
    }

    /// <summary>
    /// One Variant for each of the sd, hd and fhd quality tiers.
    /// </summary>
    public class PlatformSettings
    {
        public Variant sd;
        public Variant hd;
        public Variant fhd;
    }

    /// <summary>
    /// Pairs a RAM figure with a height value for one tier.
    /// </summary>
    public class Variant
    {
        public int ram;
        public int height;
    }
}
