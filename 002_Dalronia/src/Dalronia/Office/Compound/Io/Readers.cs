/*
 * Declares two reader contracts for compound Office files. The binary reader's members follow
 * System.IO.BinaryReader. The package reader is disposable: it lists parts, relationships, part
 * names and content type names, and opens a part by name as a RecordStream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Office.Compound.Io {

    public interface IBinaryReader {
        Stream BaseStream { get; }
        void Close();
        int PeekChar();
        int Read();
        int Read(byte[] buffer, int index, int count);
        int Read(char[] buffer, int index, int count);
        bool ReadBoolean();
        byte ReadByte();
        byte[] ReadBytes(int count);
        /// <summary>
        /// This overload has no BinaryReader counterpart: it takes an explicit stream position
        /// along with the byte count.
        /// </summary>
        byte[] ReadBytes(long position, int count);
        char ReadChar();
        char[] ReadChars(int count);
        decimal ReadDecimal();
        double ReadDouble();
        short ReadInt16();
        int ReadInt32();
        long ReadInt64();
        sbyte ReadSByte();
        float ReadSingle();
        string ReadString();
        ushort ReadUInt16();
        uint ReadUInt32();
        ulong ReadUInt64();

        /// <summary>
        /// Both obsolete overloads raise a compiler warning at every call site, pointing callers to
        /// ReadBytes(int count) instead.
        /// </summary>
        [Obsolete("Use ReadBytes(int count) instead")]
        int Read(byte[] buffer, int count);

        [Obsolete("Use ReadBytes(int count) instead")]
        int Read(byte[] buffer);
    }

    public interface IPackageReader : IDisposable {
        ICollection<DirectoryEntry> Parts { get; }
        ICollection<DirectoryEntry> Relationships { get; }
        ICollection<string> PartNames { get; }
        ICollection<string> ContentTypeNames { get; }
        DirectoryEntry RootRelationship { get; }
        void Close();
        RecordStream OpenPart(string name);
    }
}
