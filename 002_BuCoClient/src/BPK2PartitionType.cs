namespace BuCoClient
{
    internal enum BPK2PartitionType : ulong
    {
        /// <summary>
        /// Each value packs four ASCII characters into the low 32 bits, with a trailing zero byte
        /// for three-letter tags.
        /// </summary>
        BPK_TYPE_PBL        = 0x50424C00, // PBL File
        BPK_TYPE_PBLV       = 0x50424C56, // PBL-V
        BPK_TYPE_PKER       = 0x504B4552, // PKER
        BPK_TYPE_PRFS       = 0x50524653, // PRFS
        BPK_TYPE_FWV        = 0x46575600, // FWV File
        BPK_TYPE_INVALID    = 0xDEADBEEF  // Invalid
    }
}
