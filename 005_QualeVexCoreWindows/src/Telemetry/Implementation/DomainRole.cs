/*
 * Names the computer's domain roles as unsigned codes, from standalone workstation (0) to primary
 * domain controller (5).
 */
using System.Management;

namespace QualeVex.Core.Windows.Telemetry.Implementation
{
    internal enum DomainRole : uint
    {
        StandaloneWorkstation = 0x00000000,
        MemberWorkstation = 0x00000001,
        StandaloneServer = 0x00000002,
        MemberServer = 0x00000003,
        BackupDomainController = 0x00000004,
        PrimaryDomainController = 0x00000005
    }
}
