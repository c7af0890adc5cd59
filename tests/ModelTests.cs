/*
 * Checks model validation messages and ConfigFileService file handling directly, without a window:
 * how file kinds are detected from content, what loading gives for missing, null or malformed
 * files, and how saved JSON is named and read back.
 */
using DruidAdminTool.Models;
using DruidAdminTool.Services;

namespace DruidAdminTool.Tests;

/// <summary>
/// Job 27 and the file rules the Open and Save jobs rest on.
/// </summary>
public class ModelTests
{
    [Fact]
    public void JsmValidationNamesEveryProblemAndPassesAFullConfiguration()
    {
        // Every required field is filled but Enabled is not set, so the only problem reported is
        // that the integration is disabled, and the model is invalid.
        var jsm = new JsmConfigModel { InstanceUrl = "https://acme.example", AuthEmail = "admin@acme.example", ApiToken = "token" };
        Assert.Equal("JSM integration is disabled", jsm.GetValidationMessage());
        Assert.False(jsm.IsValid);

        jsm.Enabled = true;
        Assert.True(jsm.IsValid);
        Assert.Equal("", jsm.GetValidationMessage());

        // Six fields are broken at once to show that every problem is reported, each as one
        // clause, joined by "; " in a fixed order.
        jsm.InstanceUrl = "http://acme.example";
        jsm.ServiceDeskId = 0;
        jsm.RequestTypeId = -1;
        jsm.AuthEmail = "admin";
        jsm.ApiToken = " ";
        jsm.MaxAttachmentSizeMb = 0;
        Assert.False(jsm.IsValid);
        Assert.Equal("Instance URL must use HTTPS; Service Desk ID must be greater than 0; Request Type ID must be greater than 0; " +
            "Authentication email must be a valid email address; API Token is required; Max attachment size must be greater than 0",
            jsm.GetValidationMessage());

        // An empty URL or email gives the required message instead of the format message.
        jsm.InstanceUrl = "";
        jsm.AuthEmail = "";
        Assert.StartsWith("Instance URL is required; ", jsm.GetValidationMessage());
        Assert.Contains("Authentication email is required", jsm.GetValidationMessage());
    }

    [Fact]
    public void ConnectWiseValidationNamesEveryProblemAndNeedsABoard()
    {
        // The server URL has no scheme and still passes, unlike the JsmConfigModel instance URL,
        // which must use HTTPS.
        var cw = new ConnectWiseConfigModel { ServerUrl = "na.myconnectwise.net", CompanyId = "acme", PublicKey = "pub", PrivateKey = "priv", BoardId = 1 };
        Assert.Equal("ConnectWise integration is disabled", cw.GetValidationMessage());
        Assert.False(cw.IsValid);

        cw.Enabled = true;
        Assert.True(cw.IsValid);
        Assert.Equal("", cw.GetValidationMessage());

        // A board ID of 0 alone makes the model invalid.
        cw.BoardId = 0;
        Assert.False(cw.IsValid);
        // Whitespace-only values count as missing, so each gives its required message.
        cw.ServerUrl = cw.CompanyId = cw.PublicKey = cw.PrivateKey = " ";
        cw.MaxAttachmentSizeMb = -1;
        Assert.Equal("Server URL is required; Company ID is required; Public Key is required; Private Key is required; " +
            "Service Board must be selected; Max attachment size must be greater than 0", cw.GetValidationMessage());
    }

    [Fact]
    public void CustomFieldMappingsHoldOnlyTheMappedFields()
    {
        var mappings = new JsmCustomFieldMappings();
        // Unset fields are left out of the map; set ones appear under camel-case keys.
        Assert.Empty(mappings.GetMappings());

        mappings.ComputerName = "customfield_1";
        mappings.PreferredContactTime = "customfield_7";
        Assert.Equal(new Dictionary<string, string> { ["computerName"] = "customfield_1", ["preferredContactTime"] = "customfield_7" },
            mappings.GetMappings());
    }

    [Fact]
    public void FileTypeIsDetectedFromContentWithConnectWiseKeysFirst()
    {
        var folder = Ui.NewFolder();
        var service = new ConfigFileService();
        string Write(string json)
        {
            var path = Path.Combine(folder, Guid.NewGuid() + ".json");
            File.WriteAllText(path, json);
            return path;
        }

        // Holds a key of each provider, the second in lower case, and still comes out as the
        // ConnectWise kind, so those keys are checked first even in lower case.
        Assert.Equal(ConfigFileType.ConnectWiseConfiguration, service.DetectFileType(Write("{ \"ServiceDeskId\": 1, \"privatekey\": \"x\" }")));
        Assert.Equal(ConfigFileType.JsmConfiguration, service.DetectFileType(Write("{ \"ProductCode\": \"DLP\", \"ApiToken\": \"x\" }")));
        Assert.Equal(ConfigFileType.AppPreference, service.DetectFileType(Write("{ \"AllowDiskSpaceCollector\": true }")));
        // BoardName alone is not recognised, and a missing file gives Unknown rather than an
        // exception.
        Assert.Equal(ConfigFileType.Unknown, service.DetectFileType(Write("{ \"BoardName\": \"x\" }")));
        Assert.Equal(ConfigFileType.Unknown, service.DetectFileType(Path.Combine(folder, "missing.json")));
    }

    [Fact]
    public void LoadingAMissingOrNullFileGivesDefaultsAndMalformedJsonThrows()
    {
        var folder = Ui.NewFolder();
        var service = new ConfigFileService();
        var nullFile = Path.Combine(folder, "null.json");
        File.WriteAllText(nullFile, "null");
        var broken = Path.Combine(folder, "broken.json");
        File.WriteAllText(broken, "{ \"BoardId\": ");

        // A missing file and a file holding the JSON literal null both give default models; only
        // malformed text throws, as some JsonException type.
        Assert.Equal("DLP", service.LoadAppPreference(Path.Combine(folder, "missing.json")).ProductCode);
        Assert.Equal(1, service.LoadJsmConfig(nullFile).ServiceDeskId);
        Assert.Equal("", service.LoadConnectWiseConfig(nullFile).CompanyId);
        Assert.ThrowsAny<System.Text.Json.JsonException>(() => service.LoadConnectWiseConfig(broken));
    }

    [Fact]
    public void SavedFilesKeepTheDeclaredNamesAndReadBackWithCommentsAndTrailingCommas()
    {
        var file = Path.Combine(Ui.NewFolder(), "JsmConfiguration.json");
        var service = new ConfigFileService();
        service.SaveJsmConfig(new JsmConfigModel { ServiceDeskId = 7 }, file);
        // Property names are written as declared, and the computed IsValid is not saved.
        Assert.Contains("\"ServiceDeskId\": 7", File.ReadAllText(file));
        Assert.DoesNotContain("IsValid", File.ReadAllText(file));

        // Hand edits with a line comment and a trailing comma must still load.
        File.WriteAllText(file, "{\n  // edited by hand\n  \"ServiceDeskId\": 9,\n}");
        Assert.Equal(9, service.LoadJsmConfig(file).ServiceDeskId);
    }
}
