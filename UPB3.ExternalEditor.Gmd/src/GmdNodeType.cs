/*
 * Byte-sized tags for Gmd node kinds, numbered in declaration order from Unknown at zero.
 */
using System;

namespace UPB3.ExternalEditor.Gmd
{
    public enum GmdNodeType : byte
    {
        Unknown = 0,
        Bool,
        Byte,
        Char,
        Word,
        Short,
        DWord,
        Int,
        String,
        Buffer,
        Interface,
        Data,
        Array,
        Guid,
        Int64,
        Double,
        BufTyped,
        UInt64,

        /// <summary>
        /// Set explicitly to the byte maximum, apart from the sequential run.
        /// </summary>
        GmdFile = 0xff
    }
}
