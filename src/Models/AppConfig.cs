using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Serilog;

namespace DruidAdminTool.Models
{
    /// <summary>
    /// Defines available ticket assignment distribution strategies.
    /// 
    /// Strategy Descriptions:
    ///   - RoundRobin (0): Traditional sequential distribution
    ///   - LeastLoaded (1): Load-balancing strategy
    /// </summary>
    public enum AssignmentStrategy
    {
        /// <summary>
        /// RoundRobin is value 0 and therefore the default when nothing is set.
        /// </summary>
        RoundRobin,
        LeastLoaded
    }

    /// <summary>
    /// Defines how tickets are distributed for ConnectWise assignment.
    /// </summary>
    public enum ConnectWiseAssignmentStrategy
    {
        RoundRobin,
        LeastLoaded,
        /// <summary>
        /// Unassigned exists only in the ConnectWise set, so values cannot be passed between the
        /// two enums without checking.
        /// </summary>
        Unassigned
    }
}
