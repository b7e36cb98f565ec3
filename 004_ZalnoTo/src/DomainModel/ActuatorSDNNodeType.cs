/*
 * Lists node types with explicit codes from 0 to 5; SDN_NODETYPE_NONE and SDN_NODETYPE_ILT2_DEV
 * both use 0, so the two compare equal.
 */
namespace ZalnoTo.DomainModel
{
    public enum ActuatorSDNNodeType
    {
        SDN_NODETYPE_NONE = 0,
        SDN_NODETYPE_ILT2_DEV = 0,
        SDN_NODETYPE_ILT2 = 1,
        SDN_NODETYPE_ST30 = 2,
        SDN_NODETYPE_MOCO = 3,
        SDN_NODETYPE_DIGIBOX = 4,
        SDN_NODETYPE_RTS_INTERFACE = 5,
    }
}
