/*
 * Reads and writes three kinds of JSON settings files, each mapped to its own model type, and
 * guesses which kind a file is by scanning its text. All load and save methods share one set of
 * serializer options, so files are written indented with property names exactly as declared, and
 * comments and trailing commas are accepted when reading. Load methods fall back to a new default
 * model when the file is missing or holds JSON null, but log and rethrow read or parse errors.
 * Save methods log and rethrow write errors. DetectFileType never throws.
 */
using System.Text.Json;
using DruidAdminTool.Models;
using Serilog;

namespace DruidAdminTool.Services
{
    /// <summary>
    /// Service for loading and saving configuration files
    /// </summary>
    public class ConfigFileService
    {
        /// <summary>
        /// Every load and save uses these options, so files round-trip. A null naming policy keeps
        /// C# property names as written instead of camel-casing them. Skipping comments and
        /// allowing trailing commas only affect reading, where they let hand-edited files parse.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOptions = new()
        {
            WriteIndented = true,
            PropertyNamingPolicy = null, // Keep PascalCase
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        /// <summary>
        /// Load AppPreference.json
        /// </summary>
        public AppPreferenceModel LoadAppPreference(string filePath)
        {
            try
            {
                Log.Information("Loading AppPreference from {FilePath}", filePath);

                // A missing file is not an error: callers get a fresh model with its default
                // property values and no exception.
                if (!File.Exists(filePath))
                {
                    Log.Warning("AppPreference file not found, returning defaults");
                    return new AppPreferenceModel();
                }

                string json = File.ReadAllText(filePath);
                var model = JsonSerializer.Deserialize<AppPreferenceModel>(json, _jsonOptions);

                // Deserialize yields null only when the file's content is the JSON literal null.
                // Malformed JSON or a type mismatch throws JsonException instead, which reaches
                // the catch below.
                if (model == null)
                {
                    Log.Warning("Failed to deserialize AppPreference, returning defaults");
                    return new AppPreferenceModel();
                }

                Log.Information("Successfully loaded AppPreference");
                return model;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading AppPreference from {FilePath}", filePath);
                // The rethrow keeps the original exception and stack trace, so callers must handle
                // IO, permission and JSON errors themselves; logging here only records where the
                // failure happened.
                throw;
            }
        }

        /// <summary>
        /// Save AppPreference.json
        /// </summary>
        public void SaveAppPreference(AppPreferenceModel model, string filePath)
        {
            try
            {
                Log.Information("Saving AppPreference to {FilePath}", filePath);

                string json = JsonSerializer.Serialize(model, _jsonOptions);
                // WriteAllText creates the file or replaces its whole content. The directory must
                // already exist, otherwise the resulting exception is logged and rethrown.
                File.WriteAllText(filePath, json);

                Log.Information("Successfully saved AppPreference");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving AppPreference to {FilePath}", filePath);
                throw;
            }
        }

        /// <summary>
        /// Load JsmConfiguration.json
        /// </summary>
        public JsmConfigModel LoadJsmConfig(string filePath)
        {
            try
            {
                Log.Information("Loading JsmConfiguration from {FilePath}", filePath);

                // Same fallback rules as the AppPreference loader: a missing file or a JSON null
                // body gives defaults, and any other failure is rethrown.
                if (!File.Exists(filePath))
                {
                    Log.Warning("JsmConfiguration file not found, returning defaults");
                    return new JsmConfigModel();
                }

                var json = File.ReadAllText(filePath);
                var model = JsonSerializer.Deserialize<JsmConfigModel>(json, _jsonOptions);

                if (model == null)
                {
                    Log.Warning("Failed to deserialize JsmConfiguration, returning defaults");
                    return new JsmConfigModel();
                }

                Log.Information("Successfully loaded JsmConfiguration");
                return model;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading JsmConfiguration from {FilePath}", filePath);
                throw;
            }
        }

        /// <summary>
        /// Save JsmConfiguration.json
        /// </summary>
        public void SaveJsmConfig(JsmConfigModel model, string filePath)
        {
            try
            {
                Log.Information("Saving JsmConfiguration to {FilePath}", filePath);

                var json = JsonSerializer.Serialize(model, _jsonOptions);
                File.WriteAllText(filePath, json);

                Log.Information("Successfully saved JsmConfiguration");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving JsmConfiguration to {FilePath}", filePath);
                throw;
            }
        }

        /// <summary>
        /// Load ConnectWiseConfiguration.json
        /// </summary>
        public ConnectWiseConfigModel LoadConnectWiseConfig(string filePath)
        {
            try
            {
                Log.Information("Loading ConnectWiseConfiguration from {FilePath}", filePath);

                if (!File.Exists(filePath))
                {
                    Log.Warning("ConnectWiseConfiguration file not found, returning defaults");
                    return new ConnectWiseConfigModel();
                }

                var json = File.ReadAllText(filePath);
                var model = JsonSerializer.Deserialize<ConnectWiseConfigModel>(json, _jsonOptions);

                if (model == null)
                {
                    Log.Warning("Failed to deserialize ConnectWiseConfiguration, returning defaults");
                    return new ConnectWiseConfigModel();
                }

                Log.Information("Successfully loaded ConnectWiseConfiguration");
                return model;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading ConnectWiseConfiguration from {FilePath}", filePath);
                throw;
            }
        }

        /// <summary>
        /// Save ConnectWiseConfiguration.json
        /// </summary>
        public void SaveConnectWiseConfig(ConnectWiseConfigModel model, string filePath)
        {
            try
            {
                Log.Information("Saving ConnectWiseConfiguration to {FilePath}", filePath);

                var json = JsonSerializer.Serialize(model, _jsonOptions);
                File.WriteAllText(filePath, json);

                Log.Information("Successfully saved ConnectWiseConfiguration");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving ConnectWiseConfiguration to {FilePath}", filePath);
                throw;
            }
        }

        /// <summary>
        /// Detect configuration file type by content
        /// </summary>
        public ConfigFileType DetectFileType(string filePath)
        {
            try
            {
                // Reading the whole file as text instead of parsing it lets detection work even on
                // JSON the models would reject. A missing or unreadable file lands in the catch
                // and yields Unknown.
                var json = File.ReadAllText(filePath);

                // Check for ConnectWise-specific fields
                if (json.Contains("\"BoardId\"", StringComparison.OrdinalIgnoreCase) ||
                    json.Contains("\"PublicKey\"", StringComparison.OrdinalIgnoreCase) ||
                    json.Contains("\"PrivateKey\"", StringComparison.OrdinalIgnoreCase))
                {
                    // The groups are tested in the order ConnectWise, JSM, AppPreference, and the
                    // first match wins, so a file containing both a quoted BoardId and a quoted
                    // ApiToken is reported as ConnectWise. Matches are case-insensitive substring
                    // searches, so a key name that appears inside a string value also counts.
                    return ConfigFileType.ConnectWiseConfiguration;
                }

                // Check for JSM-specific fields
                if (json.Contains("\"ServiceDeskId\"", StringComparison.OrdinalIgnoreCase) ||
                    json.Contains("\"InstanceUrl\"", StringComparison.OrdinalIgnoreCase) ||
                    json.Contains("\"ApiToken\"", StringComparison.OrdinalIgnoreCase))
                {
                    return ConfigFileType.JsmConfiguration;
                }

                // Check for AppPreference-specific fields
                if (json.Contains("\"ProductCode\"", StringComparison.OrdinalIgnoreCase) ||
                    json.Contains("\"LicenseKey\"", StringComparison.OrdinalIgnoreCase) ||
                    json.Contains("\"AllowDiskSpaceCollector\"", StringComparison.OrdinalIgnoreCase))
                {
                    return ConfigFileType.AppPreference;
                }

                // Reached when none of the nine quoted key names appears anywhere in the text, for
                // example with an empty file or a file holding only unrelated settings.
                return ConfigFileType.Unknown;
            }
            catch
            {
                // The bare catch turns every exception, including access-denied and missing-file
                // errors, into Unknown, so callers cannot tell an unreadable file from an
                // unrecognized one.
                return ConfigFileType.Unknown;
            }
        }
    }
}
