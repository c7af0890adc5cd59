/*
 * Defines the settings data the admin tool keeps as preferences, plus the ConnectWiseConfigModel
 * ticketing configuration. AppPreferenceModel is the root object. Its bool flags switch individual
 * collectors and email reporting on or off. Its object-valued properties hold nested settings
 * classes for network targets, disk and event log limits, work locations, fault categories and
 * service desk contact details. Nearly every property has a default in its initializer, so a
 * freshly constructed object is usable before any stored values are applied. Only
 * ConnectWiseConfigModel holds logic: IsValid and GetValidationMessage run overlapping checks and
 * report the result as a flag and as readable text.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DruidAdminTool.Models
{
    /// <summary>
    /// Represents application-level preferences that apply globally across all users/machines
    /// </summary>
    public sealed class AppPreferenceModel
    {
        // Enhanced Product & License Configuration
        public string ProductCode { get; set; } = "DLP";

        public string RegisteredName { get; set; } = string.Empty;

        public string LicenseKey { get; set; } = string.Empty;

        // ITSM Integration
        public string ItsmProvider { get; set; } = "None";

        // Email Settings
        public bool SendEmailReports { get; set; } = true;

        /// <summary>
        /// Defaults to a one-element array. Arrays have a fixed length, so adding a recipient means
        /// assigning a new array rather than appending to this one.
        /// </summary>
        public string[] EmailRecipients { get; set; } = { "support@company.com" };

        public string FromEmail { get; set; } = "noreply@company.com";

        public string FromName { get; set; } = "Druid-Diagnostics";

        // Collector Settings
        public bool AllowDiskPerformanceCollector { get; set; } = true;

        public bool AllowDiskSpaceCollector { get; set; } = true;

        public bool AllowEventLogCollector { get; set; } = true;

        public bool AllowNetworkCollector { get; set; } = true;

        public bool AllowPrinterCollector { get; set; } = true;

        public bool AllowSecurityCollector { get; set; } = true;

        public bool AllowSoftwareCollector { get; set; } = true;

        public bool AllowSystemCollector { get; set; } = true;

        public bool AllowSystemResourcesCollector { get; set; } = true;

        /// <summary>
        /// Unlike the neighbouring bool flags, this is an object, so the screenshot switch is read
        /// as AllowScreenshotCollector.AllowScreenshot. It defaults to enabled through that class's
        /// own initializer.
        /// </summary>
        public ScreenshotCollectorSettings AllowScreenshotCollector { get; set; } = new();

        public bool AllowVideoCollector { get; set; } = true;

        /// <summary>
        /// If both limits are applied to the same capture, the defaults multiply out to an upper
        /// bound of 120 s × 15 FPS = 1,800 frames.
        /// </summary>
        public int VideoMaxDurationSeconds { get; set; } = 120;

        public int VideoFrameRate { get; set; } = 15; // Default to 15 FPS for smooth playback

        public bool EnableNotification { get; set; } = true;

        public bool AllowAutoRun { get; set; } = true;

        /// <summary>
        /// Each nested settings object is created by its initializer, so these properties are
        /// non-null on a new instance unless something later assigns null.
        /// </summary>
        public NetworkTargetsSettings NetworkTargets { get; set; } = new();

        public DiskPerformanceSettings DiskPerformanceSettings { get; set; } = new();

        public EventLogSettings EventLogSettings { get; set; } = new();

        public WorkLocationsSettings WorkLocations { get; set; } = new();

        public FaultCategoriesSettings FaultCategories { get; set; } = new();

        // Service Desk Contact Settings
        public string[] ContactTimeOptions { get; set; } = {
            "Anytime",
            "Urgent",
            "Morning (8 AM - 12 PM)",
            "Afternoon (12 PM - 5 PM)",
            "Evening (5 PM - 9 PM)"
        };

        public ServiceDeskContactSettings ServiceDeskContact { get; set; } = new();
    }

    /// <summary>
    /// Configuration for screenshot collector
    /// </summary>
    public sealed class ScreenshotCollectorSettings
    {
        public bool AllowScreenshot { get; set; } = true;
    }

    /// <summary>
    /// Configuration for network connectivity testing
    /// </summary>
    public sealed class NetworkTargetsSettings
    {
        /// <summary>
        /// Shared fallbacks for every target: 15 pings and a timeout value of 1000.
        /// </summary>
        public int DefaultPingCount { get; set; } = 15;

        public int DefaultPingTimeout { get; set; } = 1000;

        /// <summary>
        /// Three enabled public DNS resolvers are seeded as default targets. Each leaves PingCount
        /// and PingTimeout null, so all three use the shared defaults above.
        /// </summary>
        public List<NetworkTargetItem> Targets { get; set; } = new()
        {
            new() { IpAddress = "8.8.8.8", Name = "Google DNS Primary", Enabled = true },
            new() { IpAddress = "8.8.4.4", Name = "Google DNS Secondary", Enabled = true },
            new() { IpAddress = "1.1.1.1", Name = "Cloudflare DNS", Enabled = true }
        };
    }

    /// <summary>
    /// A single ping target; a null count or timeout falls back to the defaults above
    /// </summary>
    public sealed class NetworkTargetItem
    {
        public string IpAddress { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public bool Enabled { get; set; } = true;

        public int? PingCount { get; set; } = null;

        public int? PingTimeout { get; set; } = null;
    }

    /// <summary>
    /// Configuration for disk performance monitoring
    /// </summary>
    public sealed class DiskPerformanceSettings
    {
        /// <summary>
        /// The default 15-second window, sampled every 500 ms, gives 15000 / 500 = 30 intervals;
        /// changing either value changes that count proportionally.
        /// </summary>
        public int MonitoringDurationSeconds { get; set; } = 15;

        public int SamplingIntervalMs { get; set; } = 500;

        public bool EnableThroughputTests { get; set; } = true;

        public int ThroughputTestFileSizeMB { get; set; } = 256;
    }

    /// <summary>
    /// Configuration for event log collection
    /// </summary>
    public sealed class EventLogSettings
    {
        public int TimeRangeHours { get; set; } = 24;

        public int MaxEventsPerLog { get; set; } = 1000;
    }

    /// <summary>
    /// Configuration for work location options
    /// </summary>
    public sealed class WorkLocationsSettings
    {
        /// <summary>
        /// This holds the Name "Office", not the lowercase Id "office". Nothing in this model keeps
        /// it in step with the IsDefault flags in Locations, so editing one means editing the
        /// other.
        /// </summary>
        public string DefaultLocation { get; set; } = "Office";

        /// <summary>
        /// Six locations are seeded, each with a lowercase Id that differs from its display Name;
        /// only the first, office, has IsDefault set to true.
        /// </summary>
        public List<WorkLocationItem> Locations { get; set; } = new()
        {
            new() { Id = "office", Name = "Office", Description = "Working from main office location", IsDefault = true },
            new() { Id = "home", Name = "Home", Description = "Working from home/remote location", IsDefault = false },
            new() { Id = "roaming", Name = "Roaming", Description = "Working while traveling or at client site", IsDefault = false },
            new() { Id = "satellite", Name = "Satellite Office", Description = "Working from branch/satellite office", IsDefault = false },
            new() { Id = "coworking", Name = "Co-working Space", Description = "Working from shared workspace", IsDefault = false },
            new() { Id = "other", Name = "Other Location", Description = "Working from other location not listed", IsDefault = false }
        };
    }

    /// <summary>
    /// A work location offered to the user
    /// </summary>
    public sealed class WorkLocationItem
    {
        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public bool IsDefault { get; set; } = false;
    }

    /// <summary>
    /// Configuration for fault categories management
    /// </summary>
    public sealed class FaultCategoriesSettings
    {
        public string Version { get; set; } = "1.0";

        /// <summary>
        /// Evaluated when the object is constructed, so a new instance carries the local date of
        /// that moment as yyyy-MM-dd text. Because it is a string, any comparison on it is textual.
        /// </summary>
        public string LastUpdated { get; set; } = DateTime.Now.ToString("yyyy-MM-dd");

        /// <summary>
        /// Starts empty, unlike the work locations list, so no fault categories exist until some
        /// are assigned; each category carries its own Subcategories list.
        /// </summary>
        public List<FaultCategory> Categories { get; set; } = new();
    }

    /// <summary>
    /// A top-level fault category with its subcategories
    /// </summary>
    public sealed class FaultCategory
    {
        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public List<FaultSubcategory> Subcategories { get; set; } = new();
    }

    /// <summary>
    /// A subcategory under a fault category
    /// </summary>
    public sealed class FaultSubcategory
    {
        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;
    }

    /// <summary>
    /// Configuration for service desk contact information
    /// </summary>
    public sealed class ServiceDeskContactSettings
    {
        public string Name { get; set; } = "IT Service Desk";

        public string Phone { get; set; } = string.Empty;

        public string Email { get; set; } = "support@company.com";
    }

    /// <summary>
    /// Configuration for ConnectWise Manage integration
    /// </summary>
    public sealed class ConnectWiseConfigModel
    {
        /// <summary>
        /// False by default, which makes IsValid false and makes GetValidationMessage return the
        /// disabled message until it is switched on.
        /// </summary>
        public bool Enabled { get; set; } = false;

        public string ServerUrl { get; set; } = string.Empty; // e.g., "https://connectwise.company.com"

        public string CompanyId { get; set; } = string.Empty; // ConnectWise instance identifier

        public string PublicKey { get; set; } = string.Empty; // API public key

        public string PrivateKey { get; set; } = string.Empty; // API private key

        /// <summary>
        /// These ids default to 0. Only BoardId must be above 0 for IsValid and
        /// GetValidationMessage, so TypeId, PriorityId, StatusId and DefaultCompanyId can stay 0
        /// and still pass.
        /// </summary>
        public int BoardId { get; set; } = 0; // Service board ID

        public string BoardName { get; set; } = string.Empty; // Board name for display

        public int TypeId { get; set; } = 0; // Ticket type ID

        public string TypeName { get; set; } = string.Empty; // Type name for display

        /// <summary>
        /// Nullable, so null (the default) rather than 0 means no subtype or item id is stored.
        /// </summary>
        public int? SubtypeId { get; set; } = null; // Ticket subtype ID

        public string SubtypeName { get; set; } = string.Empty; // Subtype name for display

        public int? ItemId { get; set; } = null; // Ticket item ID

        public string ItemName { get; set; } = string.Empty; // Item name for display

        public int PriorityId { get; set; } = 0; // Default priority ID

        public string PriorityName { get; set; } = string.Empty; // Priority name for display

        public int StatusId { get; set; } = 0; // Default status ID

        public string StatusName { get; set; } = string.Empty; // Status name for display

        public int DefaultCompanyId { get; set; } = 0; // Fallback company ID

        public string DefaultCompanyName { get; set; } = string.Empty; // Company name for display

        // Advanced Ticket Lifecycle Management
        public ConnectWiseAssignmentGroup AssignmentGroup { get; set; } = new();

        // Custom Field Mappings
        public ConnectWiseCustomFieldMappings CustomFieldMappings { get; set; } = new();

        // Behavior Settings
        public bool EnableSmartMatching { get; set; } = true;

        public bool IncludeZipArchive { get; set; } = true;

        public bool IncludeScreenshots { get; set; } = true;

        public bool IncludeVideo { get; set; } = true;

        public bool IncludeHtmlReport { get; set; } = false;

        public int MaxAttachmentSizeMb { get; set; } = 25;

        // Validation
        [JsonIgnore]
        public bool IsValid => Enabled &&
                             !string.IsNullOrWhiteSpace(ServerUrl) &&
                             !string.IsNullOrWhiteSpace(CompanyId) &&
                             !string.IsNullOrWhiteSpace(PublicKey) &&
                             !string.IsNullOrWhiteSpace(PrivateKey) &&
                             BoardId > 0;

        /// <summary>
        /// Collects one message per failed check and joins them; an empty string is the success
        /// signal. It checks the same fields as IsValid plus MaxAttachmentSizeMb, so IsValid can be
        /// true while this still reports an attachment-size issue.
        /// </summary>
        public string GetValidationMessage()
        {
            var issues = new List<string>();

            // The disabled case returns at once with a single message, so missing fields are not
            // listed until Enabled is true.
            if (!Enabled) return "ConnectWise integration is disabled";
            if (string.IsNullOrWhiteSpace(ServerUrl)) issues.Add("Server URL is required");
            if (string.IsNullOrWhiteSpace(CompanyId)) issues.Add("Company ID is required");
            if (string.IsNullOrWhiteSpace(PublicKey)) issues.Add("Public Key is required");
            if (string.IsNullOrWhiteSpace(PrivateKey)) issues.Add("Private Key is required");
            if (BoardId <= 0) issues.Add("Service Board must be selected");
            if (MaxAttachmentSizeMb <= 0) issues.Add("Max attachment size must be greater than 0");

            // Example: a blank ServerUrl with BoardId 0 gives "Server URL is required; Service
            // Board must be selected".
            return issues.Count > 0 ? string.Join("; ", issues) : string.Empty;
        }
    }

    /// <summary>
    /// Optional custom field ids, where null (the default) means no id is stored.
    /// JsmCustomFieldMappings uses empty strings for the same purpose.
    /// </summary>
    public sealed class ConnectWiseCustomFieldMappings
    {
        public int? ComputerNameFieldId { get; set; } = null;

        public int? OperatingSystemFieldId { get; set; } = null;

        public int? FaultCategoryFieldId { get; set; } = null;

        public int? WorkLocationFieldId { get; set; } = null;

        public int? ContactEmailFieldId { get; set; } = null;

        public int? ContactPhoneFieldId { get; set; } = null;
    }

    /// <summary>
    /// Same shape as AssignmentGroupSettings, but typed with ConnectWiseAssignmentStrategy and
    /// ConnectWiseAssignmentMember; it is disabled by default with no members.
    /// </summary>
    public sealed class ConnectWiseAssignmentGroup
    {
        public bool Enabled { get; set; } = false;

        public ConnectWiseAssignmentStrategy Strategy { get; set; } = ConnectWiseAssignmentStrategy.RoundRobin;

        public string GroupName { get; set; } = "Service Desk Team";

        public List<ConnectWiseAssignmentMember> Members { get; set; } = new();

        /// <summary>
        /// Starts at -1, which is outside any list index, so no member position is recorded yet.
        /// </summary>
        public int LastAssignedIndex { get; set; } = -1;
    }

    /// <summary>
    /// A ConnectWise member in the assignment group
    /// </summary>
    public sealed class ConnectWiseAssignmentMember
    {
        /// <summary>
        /// Has no initializer, so it is 0 on a new instance; the other members default to empty
        /// strings and to active.
        /// </summary>
        public int MemberId { get; set; }

        public string Identifier { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Email { get; set; } = string.Empty;

        public bool IsActive { get; set; } = true;
    }
}
