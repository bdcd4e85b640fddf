/*
 * Lazily created singleton holding a per-install GUID string, stored as the first line of a text
 * file under persistentDataPath. It also derives 64-bit values and a 32-byte SaveKey from that
 * GUID. The constructor reads the file, or generates and saves a new GUID if the file is missing
 * or empty, then derives SaveKey. The first access to Instance therefore does file I/O.
 */
using System;
using System.IO;
using UnityEngine;

public class PersonalIdentifier
{
    private static PersonalIdentifier _Instance = null;
    public static PersonalIdentifier Instance {
        get {
            if (_Instance == null) {
                _Instance = new PersonalIdentifier ();
            }
            return _Instance;
        }
    }

    private const byte SaveKeyPlaceholderByte = 0x00;

    private readonly string _FileName = "PI.txt";

    public string UniqueID { get; private set; }
    public byte[] SaveKey { get; private set; }

    public long UniqueInt64ID { get {
            // Removes hyphens so a GUID gives 32 hex digits and both substrings fit, then XORs the
            // two 16-digit halves. For example, halves ending in 1 and 3 give 2. An ID of any
            // other shape makes Substring or Convert throw.
            string uniqueID = UniqueID.Replace("-", string.Empty);
            long firstHalf = Convert.ToInt64(uniqueID.Substring(0, 16), 16);
            long secondHalf = Convert.ToInt64(uniqueID.Substring(16, 16), 16);
            return firstHalf ^ secondHalf;
        } }
    /// <summary>
    /// The mask constant is positive, so the result is never negative.
    /// </summary>
    public long UniqueInt63ID { get { return UniqueInt64ID & 2251799813685247L; } }

    private PersonalIdentifier ()
    {
        // Load the id file if it exists
        // Generate an id if it doesn't already exist
        if(!ReadFile())
        {
            Generate();
            SaveFile();
        }
        // The key is rebuilt from the ID on every construction; it is not read from the file.
        GenerateSaveKey();
    }

    public void EnsureLoaded()
    {
        // Method exists purely to make sure accessing this singleton loads the instance
    }

    private bool ReadFile()
    {
        string path = Path.Combine(Application.persistentDataPath, _FileName);
        bool shouldResave = false;
        if (File.Exists (path)) {
            string[] fileContentsList = Utils.ReadAllLines (path);

            // Check if the file has data
            bool hasData = fileContentsList.Length >= 1;
            if (hasData) {
                UniqueID = fileContentsList [0];

                // Check if the ID is Unknown
                // If so, re-generate the id
                if (UniqueID == "Unknown") {
                    UniqueID = System.Guid.NewGuid ().ToString ();
                    shouldResave = true;
                }
            } else {
                // File has no data
                // Return false
                return false;	
            }

            // Resave the file if needed
            if (shouldResave) {
                SaveFile ();
            }

            // We've gotten here so the file is assumed to have an id
            return true;
        } else {
            // There is no file so the ID does not exist
            return false;
        }
    }

    void GenerateSaveKey()
    {
        // Copies selected bytes of UniqueInt64ID into fixed slots and fills every other slot with
        // SaveKeyPlaceholderByte, so the same ID always yields the same array.
        SaveKey = new byte[32];
        long rawId = UniqueInt64ID;

        SaveKey[0] = SaveKeyPlaceholderByte;
        SaveKey[1] = SaveKeyPlaceholderByte;
        SaveKey[2] = (byte)((rawId >> 40) & 255);
        SaveKey[3] = SaveKeyPlaceholderByte;
        SaveKey[4] = SaveKeyPlaceholderByte;
        SaveKey[5] = SaveKeyPlaceholderByte;
        SaveKey[6] = (byte)((rawId >> 36) & 255);
        SaveKey[7] = SaveKeyPlaceholderByte;
        SaveKey[8] = SaveKeyPlaceholderByte;
        SaveKey[9] = (byte)((rawId >> 56) & 255);
        SaveKey[10] = SaveKeyPlaceholderByte;
        SaveKey[11] = SaveKeyPlaceholderByte;
        SaveKey[12] = (byte)((rawId >> 32) & 255);
        SaveKey[13] = SaveKeyPlaceholderByte;
        SaveKey[14] = (byte)((rawId >> 24) & 255);
        SaveKey[15] = SaveKeyPlaceholderByte;
        SaveKey[16] = (byte)((rawId >> 16) & 255);
        SaveKey[17] = SaveKeyPlaceholderByte;
        SaveKey[18] = SaveKeyPlaceholderByte;
        SaveKey[19] = SaveKeyPlaceholderByte;
        SaveKey[20] = (byte)((rawId >> 48) & 255);
        SaveKey[21] = SaveKeyPlaceholderByte;
        SaveKey[22] = SaveKeyPlaceholderByte;
        SaveKey[23] = (byte)((rawId >> 8) & 255);
        SaveKey[24] = SaveKeyPlaceholderByte;
        SaveKey[25] = SaveKeyPlaceholderByte;
        SaveKey[26] = SaveKeyPlaceholderByte;
        SaveKey[27] = (byte)(rawId & 255);
        SaveKey[28] = SaveKeyPlaceholderByte;
        SaveKey[29] = SaveKeyPlaceholderByte;
        SaveKey[30] = SaveKeyPlaceholderByte;
        SaveKey[31] = (byte)((rawId >> 44) & 255);
    }

    void Generate()
    {
        UniqueID = System.Guid.NewGuid().ToString();
    }

    void SaveFile()
    {
        string path = Path.Combine(Application.persistentDataPath, _FileName);
        // The file holds just the ID followed by a newline.
        string contents = UniqueID + "\n";
        Utils.WriteAllText (path, contents);
    }
}
