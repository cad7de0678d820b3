// Replacement for the anti-cheat plug-in's CodeStage.AntiCheat.ObscuredTypes: values are kept
// XOR-ed with a random key, and ObscuredPrefs stores its strings encoded in PlayerPrefs.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Int and bool values are held XOR-ed with a new random key for each value, and ObscuredPrefs
    /// masks strings into PlayerPrefs under the key name as given; unlike the plug-in, which also
    /// encrypts key names, this stub stores them unchanged.
    /// </summary>
    [Serializable]
    public struct ObscuredInt
    {
        [SerializeField] int key, hidden;

        ObscuredInt(int value)
        {
            key = ObscuredPrefs.keys.Next(1, int.MaxValue);
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt o) => o.hidden ^ o.key;
        public override string ToString() => ((int)this).ToString();
    }

    [Serializable]
    public struct ObscuredBool
    {
        [SerializeField] int key, hidden;

        ObscuredBool(bool value)
        {
            key = ObscuredPrefs.keys.Next(1, int.MaxValue);
            hidden = (value ? 1 : 0) ^ key;
        }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool o) => (o.hidden ^ o.key) != 0;
        public override string ToString() => ((bool)this).ToString();
    }

    public static class ObscuredPrefs
    {
        internal static readonly System.Random keys = new System.Random();

        // Each byte XOR-ed with the key's bytes and its position, then Base64.
        static byte[] Mask(string key, byte[] bytes)
        {
            var k = Encoding.UTF8.GetBytes(key + "\u00a7");
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)(k[i % k.Length] + i * 31);
            return bytes;
        }

        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, Convert.ToBase64String(Mask(key, Encoding.UTF8.GetBytes(value))));

        public static string GetString(string key, string defaultValue)
        {
            var stored = PlayerPrefs.GetString(key, null);
            return stored == null ? defaultValue : Encoding.UTF8.GetString(Mask(key, Convert.FromBase64String(stored)));
        }
    }
}
