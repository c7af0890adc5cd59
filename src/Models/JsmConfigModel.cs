/*
 * Holds the JSM ticketing integration settings and checks them. JsmConfigModel carries connection
 * values, behaviour flags and two nested objects. The first is JsmCustomFieldMappings, whose
 * GetMappings turns the configured values into a dictionary keyed by fixed camelCase names. The
 * second is AssignmentGroupSettings with its AssignmentGroupMember list. IsValid gives a quick yes
 * or no on required values, while GetValidationMessage applies stricter checks and explains them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace DruidAdminTool.Models
{
    /// <summary>
    /// Configuration for JSM (Jira Service Management) integration
    /// </summary>
    public sealed class JsmConfigModel
    {
        public bool Enabled { get; set; } = false;

        public string InstanceUrl { get; set; } = string.Empty; // e.g., "https://company.atlassian.net"

        /// <summary>
        /// Both ids default to 1, so they already pass the greater-than-zero checks. Once Enabled
        /// is true, only the URL, email and token must be filled in for IsValid to hold.
        /// </summary>
        public int ServiceDeskId { get; set; } = 1; // Default service desk

        public int RequestTypeId { get; set; } = 1; // Default request type

        public string AuthEmail { get; set; } = string.Empty; // User email for Basic Auth

        public string ApiToken { get; set; } = string.Empty; // API token for Basic Auth

        // Custom Field Mappings
        public JsmCustomFieldMappings CustomFieldMappings { get; set; } = new();

        // Advanced Ticket Lifecycle Management
        public AssignmentGroupSettings AssignmentGroup { get; set; } = new();

        // Behavior Settings
        public bool EnableSmartMatching { get; set; } = true;

        public bool IncludeZipArchive { get; set; } = true;

        public bool IncludeScreenshots { get; set; } = true;

        public bool IncludeVideo { get; set; } = true;

        public bool IncludeHtmlReport { get; set; } = false;

        public bool AttachmentsPublic { get; set; } = false;

        public int MaxAttachmentSizeMb { get; set; } = 25;

        // Validation
        [JsonIgnore]
        public bool IsValid => Enabled &&
                             !string.IsNullOrWhiteSpace(InstanceUrl) &&
                             ServiceDeskId > 0 &&
                             RequestTypeId > 0 &&
                             !string.IsNullOrWhiteSpace(AuthEmail) &&
                             !string.IsNullOrWhiteSpace(ApiToken);

        public string GetValidationMessage()
        {
            var issues = new List<string>();

            if (!Enabled) return "JSM integration is disabled";
            if (string.IsNullOrWhiteSpace(InstanceUrl))
                issues.Add("Instance URL is required");
            else if (!InstanceUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                issues.Add("Instance URL must use HTTPS");

            if (ServiceDeskId <= 0)
                issues.Add("Service Desk ID must be greater than 0");

            if (RequestTypeId <= 0)
                issues.Add("Request Type ID must be greater than 0");

            // Only the presence of '@' is tested, so any non-blank text containing it passes.
            if (string.IsNullOrWhiteSpace(AuthEmail))
                issues.Add("Authentication email is required");
            else if (!AuthEmail.Contains('@'))
                issues.Add("Authentication email must be a valid email address");

            if (string.IsNullOrWhiteSpace(ApiToken))
                issues.Add("API Token is required");

            if (MaxAttachmentSizeMb <= 0)
                issues.Add("Max attachment size must be greater than 0");

            // Example: a blank ApiToken with MaxAttachmentSizeMb 0 gives "API Token is required;
            // Max attachment size must be greater than 0".
            return issues.Count > 0 ? string.Join("; ", issues) : string.Empty;
        }
    }

    /// <summary>
    /// Custom field mappings for JSM
    /// </summary>
    public sealed class JsmCustomFieldMappings
    {
        public string ComputerName { get; set; } = string.Empty;

        public string OperatingSystem { get; set; } = string.Empty;

        public string FaultCategory { get; set; } = string.Empty;

        public string WorkLocation { get; set; } = string.Empty;

        public string ContactEmail { get; set; } = string.Empty;

        public string ContactPhone { get; set; } = string.Empty;

        public string PreferredContactTime { get; set; } = string.Empty;

        /// <summary>
        /// Gets a dictionary of all mapped fields for easy access
        /// </summary>
        public Dictionary<string, string> GetMappings()
        {
            // A new dictionary is built on every call, so callers can change the result without
            // touching these properties.
            var mappings = new Dictionary<string, string>();

            // IsNullOrEmpty skips only empty values, so whitespace-only text is kept as a mapping.
            // Example: with only ComputerName set, the result has the single key computerName.
            if (!string.IsNullOrEmpty(ComputerName)) mappings["computerName"] = ComputerName;
            if (!string.IsNullOrEmpty(OperatingSystem)) mappings["operatingSystem"] = OperatingSystem;
            if (!string.IsNullOrEmpty(FaultCategory)) mappings["faultCategory"] = FaultCategory;
            if (!string.IsNullOrEmpty(WorkLocation)) mappings["workLocation"] = WorkLocation;
            if (!string.IsNullOrEmpty(ContactEmail)) mappings["contactEmail"] = ContactEmail;
            if (!string.IsNullOrEmpty(ContactPhone)) mappings["contactPhone"] = ContactPhone;
            if (!string.IsNullOrEmpty(PreferredContactTime)) mappings["preferredContactTime"] = PreferredContactTime;

            return mappings;
        }
    }

    /// <summary>
    /// Advanced assignment group settings for ticket ownership and workload distribution
    /// </summary>
    public sealed class AssignmentGroupSettings
    {
        /// <summary>
        /// Off by default, with an empty member list and no assignment recorded yet.
        /// </summary>
        public bool Enabled { get; set; } = false;

        public string GroupName { get; set; } = "Service Desk Team";

        public AssignmentStrategy Strategy { get; set; } = AssignmentStrategy.RoundRobin;

        public List<AssignmentGroupMember> Members { get; set; } = new();

        public int LastAssignedIndex { get; set; } = -1; // For round robin tracking
    }

    /// <summary>
    /// A Jira user in the assignment group
    /// </summary>
    public sealed class AssignmentGroupMember
    {
        public string AccountId { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public string EmailAddress { get; set; } = string.Empty;

        public bool IsActive { get; set; } = true;
    }
}
