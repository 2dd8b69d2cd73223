using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Contains information about a level created by the user
/// </summary>
public class SFEditorLevelInfo
{
    /// <summary>
    /// The current file version that levels are saved with
    /// </summary>
    public const int CurrentFileVersion = 8;

    /// <summary>
    /// Unique generated ID of this level
    /// </summary>
    public string Id;

    /// <summary>
    /// Name of this level
    /// </summary>
    public string Name = "Untitled";

    /// <summary>
    /// Description of this level
    /// </summary>
    public string Description = string.Empty;

    /// <summary>
    /// Could be facebook name or something, otherwise "Anonymous"
    /// </summary>
    public string AuthorName = "Anonymous";

    /// <summary>
    /// Whether or not the local level is owned
    /// </summary>
    public bool IsOwned = true;

    /// <summary>
    /// Whether the level is currently being edited or is a locally cached version of the remote
    /// </summary>
    public bool AllowEdit;

    /// <summary>
    /// The version of the level
    /// </summary>
    public int Version = 0;

    /// <summary>
    /// Whether the info is of a remote level
    /// </summary>
    public bool IsRemote;

    /// <summary>
    /// Remote level's average rating, not at all related to IsRemote
    /// </summary>
    public float AverageRating;

    /// <summary>
    /// Remote level's difficultly rating
    /// </summary>
    public float Difficulty = 0;

    /// <summary>
    /// How wide the thumbnail is in pixels
    /// </summary>
    public int ThumbnailWidth = 256;

    /// <summary>
    /// How tall the thumbnail is in pixels
    /// </summary>
    public int ThumbnailHeight = 180;

    /// <summary>
    /// Encoded PNG thumbnail of the level
    /// </summary>
    public byte[] ThumbnailData = new byte[0];

    /// <summary>
    /// Whether the info has been populated from a downloaded remote level yet
    /// </summary>
    public bool Unitialized = false;

    /// <summary>
    /// Current music track info
    /// </summary>
    public int Music = -1;

    /// <summary>
    /// Writes this instance to a stream
    /// </summary>
    public void Serialize(BinaryWriter writer, int overrideVersion = -1)
    {
        // Passing -1 writes CurrentFileVersion; any other value is written as the header as given,
        // but the field layout below is always the current one.
        writer.Write(overrideVersion == -1 ? CurrentFileVersion : overrideVersion);
        writer.Write(Name);
        writer.Write(Description);
        writer.Write(AuthorName);
        writer.Write(Music);
        writer.Write(AverageRating);
        writer.Write(Difficulty);
        // BinaryWriter.Write(string) throws on null, so Id must be set before saving.
        writer.Write(Id);
        writer.Write(AllowEdit);

        // Every Serialize call bumps Version before writing it, so saving a level at version 3
        // writes 4 and leaves this instance at 4. Serializing twice counts twice.
        Version++;

        writer.Write(Version);
        writer.Write(IsOwned);
        writer.Write(ThumbnailWidth);
        writer.Write(ThumbnailHeight);
        writer.Write(ThumbnailData.Length);
        writer.Write(ThumbnailData, 0, ThumbnailData.Length);
    }

    /// <summary>
    /// Sets the contents of this instance from stream data
    /// </summary>
    /// <returns>The file version</returns>
    public int Deserialize(BinaryReader reader)
    {
        // Fields are read in the same order Serialize writes them; any new field must be added in
        // that order in both methods and gated on a higher file version here.
        int fileVersion = reader.ReadInt32();

        Name = reader.ReadString();
        Description = reader.ReadString();
        AuthorName = reader.ReadString();

        // Files before version 4 have no music field, so Music keeps its current value, -1 on a
        // new instance.
        if(fileVersion >= 4)
        {
            Music = reader.ReadInt32();
        }

        AverageRating = reader.ReadSingle();
        Difficulty = reader.ReadSingle();
        Id = reader.ReadString();
        AllowEdit = reader.ReadBoolean();
        Version = reader.ReadInt32();
        IsOwned = reader.ReadBoolean();

        // Files before version 2 carry no thumbnail, so the size defaults of 256x180 and the empty
        // data stay in place.
        if (fileVersion >= 2)
        {
            ThumbnailWidth = reader.ReadInt32();
            ThumbnailHeight = reader.ReadInt32();
            int dataLength = reader.ReadInt32();
            // ReadBytes returns fewer bytes than asked if the stream ends early, so a truncated
            // file yields a short thumbnail instead of an error.
            ThumbnailData = reader.ReadBytes(dataLength);
        }

        return fileVersion;
    }

    /// <summary>
    /// Gets the full level save path of this level
    /// </summary>
    public string GetFileName()
    {
        return Id + ".goo";
    }

    /// <summary>
    /// Gets the absolute file name with directory
    /// </summary>
    public string GetFullFileName()
    {
        return Application.persistentDataPath + "/" + GetFileName();
    }

    /// <summary>
    /// Gets whether or not this level has been downloaded at all, not whether or not it's current.
    /// </summary>
    public bool IsDownloaded()
    {
        return File.Exists(GetFullFileName());
    }

    /// <summary>
    /// Gets whether or not this level is current to the remote version
    /// </summary>
    public bool IsUpToDate()
    {
        // Throws if the file is missing, so check IsDownloaded first.
        FileStream stream = File.OpenRead(GetFullFileName());
        SFEditorLevelInfo info = new SFEditorLevelInfo();
        try
        {
            info.Deserialize(new BinaryReader(stream));
        }
        finally
        {
            stream.Close();
        }

        // A local copy with an equal or higher version counts as current.
        return info.Version >= Version;
    }
}
