using System.Runtime.InteropServices;

internal class NativeLayouts
{
    /// <summary>
    /// 64-bit optional header, 240 bytes. It has no BaseOfData, and ImageBase and the four stack
    /// and heap sizes are ulong. Pack = 1 and the field order must match the file byte for byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlockOne
    {
        /// <summary>
        /// Magic tells the two optional header layouts apart: 0x10B means BlockSix and 0x20B means
        /// BlockOne.
        /// </summary>
        public ushort Magic;
        public byte MajorLinkerVersion;
        public byte MinorLinkerVersion;
        public uint SizeOfCode;
        public uint SizeOfInitializedData;
        public uint SizeOfUninitializedData;
        public uint AddressOfEntryPoint;
        public uint BaseOfCode;
        public ulong ImageBase;
        public uint SectionAlignment;
        public uint FileAlignment;
        public ushort MajorOperatingSystemVersion;
        public ushort MinorOperatingSystemVersion;
        public ushort MajorImageVersion;
        public ushort MinorImageVersion;
        public ushort MajorSubsystemVersion;
        public ushort MinorSubsystemVersion;
        public uint Win32VersionValue;
        public uint SizeOfImage;
        public uint SizeOfHeaders;
        public uint CheckSum;
        public ushort Subsystem;
        public ushort DllCharacteristics;
        public ulong SizeOfStackReserve;
        public ulong SizeOfStackCommit;
        public ulong SizeOfHeapReserve;
        public ulong SizeOfHeapCommit;
        public uint LoaderFlags;
        public uint NumberOfRvaAndSizes;
        /// <summary>
        /// The sixteen data directories come in the fixed order the PE format defines. When
        /// NumberOfRvaAndSizes is below 16, the trailing entries read here are bytes beyond the
        /// directory array.
        /// </summary>
        public NativeLayouts.BlockSeven ExportTable;
        public NativeLayouts.BlockSeven ImportTable;
        public NativeLayouts.BlockSeven ResourceTable;
        public NativeLayouts.BlockSeven ExceptionTable;
        /// <summary>
        /// For this entry only, VirtualAddress is a file offset, not an RVA.
        /// </summary>
        public NativeLayouts.BlockSeven CertificateTable;
        public NativeLayouts.BlockSeven BaseRelocationTable;
        public NativeLayouts.BlockSeven Debug;
        public NativeLayouts.BlockSeven Architecture;
        public NativeLayouts.BlockSeven GlobalPtr;
        public NativeLayouts.BlockSeven TlsTable;
        public NativeLayouts.BlockSeven LoadConfigTable;
        public NativeLayouts.BlockSeven BoundImport;
        public NativeLayouts.BlockSeven Iat;
        public NativeLayouts.BlockSeven DelayImportDescriptor;
        public NativeLayouts.BlockSeven ClrRuntimeHeader;
        public NativeLayouts.BlockSeven Reserved;
    }

    /// <summary>
    /// COFF file header, 20 bytes. SizeOfOptionalHeader selects the layout that follows: 224 for
    /// BlockSix and 240 for BlockOne. The section table starts right after that header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlockTwo
    {
        public ushort Machine;
        public ushort NumberOfSections;
        public uint TimeDateStamp;
        public uint PointerToSymbolTable;
        public uint NumberOfSymbols;
        public ushort SizeOfOptionalHeader;
        public ushort Characteristics;
    }

    /// <summary>
    /// DOS header: 30 ushorts and then a uint, 64 bytes in total. NewHeaderAddress sits at offset
    /// 60 and gives the file offset where BlockFour starts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlockThree
    {
        public ushort Magic;
        public ushort BytesOnLastPage;
        public ushort Pages;
        public ushort Relocations;
        public ushort HeaderParagraphs;
        public ushort MinAlloc;
        public ushort MaxAlloc;
        public ushort InitialSs;
        public ushort InitialSp;
        public ushort Checksum;
        public ushort InitialIp;
        public ushort InitialCs;
        public ushort RelocationTableAddress;
        public ushort OverlayNumber;
        public ushort Reserved1;
        public ushort Reserved2;
        public ushort Reserved3;
        public ushort Reserved4;
        public ushort OemId;
        public ushort OemInfo;
        public ushort Reserved5;
        public ushort Reserved6;
        public ushort Reserved7;
        public ushort Reserved8;
        public ushort Reserved9;
        public ushort Reserved10;
        public ushort Reserved11;
        public ushort Reserved12;
        public ushort Reserved13;
        public ushort Reserved14;
        public uint NewHeaderAddress;
    }

    /// <summary>
    /// A four-byte signature and then the file header, 24 bytes; the optional header follows
    /// directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlockFour
    {
        public uint Signature;
        public NativeLayouts.BlockTwo FileHeader;
    }

    /// <summary>
    /// Export directory, 40 bytes. Every field is naturally aligned, so there is no padding even
    /// without Pack = 1. Name and the AddressOf fields are RVAs.
    /// </summary>
    public struct BlockFive
    {
        public uint Characteristics;
        public uint TimeDateStamp;
        public ushort MajorVersion;
        public ushort MinorVersion;
        public uint Name;
        public uint Base;
        public uint NumberOfFunctions;
        public uint NumberOfNames;
        /// <summary>
        /// AddressOfNameOrdinals holds ushort indexes into AddressOfFunctions; adding Base to an
        /// index gives the exported ordinal.
        /// </summary>
        public uint AddressOfFunctions;
        public uint AddressOfNames;
        public uint AddressOfNameOrdinals;
    }

    /// <summary>
    /// 32-bit optional header, 224 bytes: 96 bytes of fields plus 16 directories of 8 bytes each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlockSix
    {
        public ushort Magic;
        public byte MajorLinkerVersion;
        public byte MinorLinkerVersion;
        public uint SizeOfCode;
        public uint SizeOfInitializedData;
        public uint SizeOfUninitializedData;
        public uint AddressOfEntryPoint;
        public uint BaseOfCode;
        public uint BaseOfData;
        public uint ImageBase;
        public uint SectionAlignment;
        public uint FileAlignment;
        public ushort MajorOperatingSystemVersion;
        public ushort MinorOperatingSystemVersion;
        public ushort MajorImageVersion;
        public ushort MinorImageVersion;
        public ushort MajorSubsystemVersion;
        public ushort MinorSubsystemVersion;
        public uint Win32VersionValue;
        public uint SizeOfImage;
        public uint SizeOfHeaders;
        public uint CheckSum;
        public ushort Subsystem;
        public ushort DllCharacteristics;
        public uint SizeOfStackReserve;
        public uint SizeOfStackCommit;
        public uint SizeOfHeapReserve;
        public uint SizeOfHeapCommit;
        public uint LoaderFlags;
        public uint NumberOfRvaAndSizes;
        public NativeLayouts.BlockSeven ExportTable;
        public NativeLayouts.BlockSeven ImportTable;
        public NativeLayouts.BlockSeven ResourceTable;
        public NativeLayouts.BlockSeven ExceptionTable;
        public NativeLayouts.BlockSeven CertificateTable;
        public NativeLayouts.BlockSeven BaseRelocationTable;
        public NativeLayouts.BlockSeven Debug;
        public NativeLayouts.BlockSeven Architecture;
        public NativeLayouts.BlockSeven GlobalPtr;
        public NativeLayouts.BlockSeven TlsTable;
        public NativeLayouts.BlockSeven LoadConfigTable;
        public NativeLayouts.BlockSeven BoundImport;
        public NativeLayouts.BlockSeven Iat;
        public NativeLayouts.BlockSeven DelayImportDescriptor;
        public NativeLayouts.BlockSeven ClrRuntimeHeader;
        public NativeLayouts.BlockSeven Reserved;
    }

    /// <summary>
    /// Data directory entry, 8 bytes. A zero Size means the directory is absent.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlockSeven
    {
        public uint VirtualAddress;
        public uint Size;
    }
}
