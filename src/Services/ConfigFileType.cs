using System.Text.Json;
using DruidAdminTool.Models;
using DruidAdminTool.Shared;
using Serilog;

namespace DruidAdminTool.Services
{
    /// <summary>
    /// Types of configuration files the watcher can detect
    /// </summary>
    public enum ConfigFileType
    {
        /// <summary>
        /// Unknown is the default value of the enum, so an unset field reads as Unknown.
        /// </summary>
        Unknown,
        AppPreference,
        JsmConfiguration,
        ConnectWiseConfiguration
    }
}
