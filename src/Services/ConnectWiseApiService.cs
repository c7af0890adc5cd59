/*
 * Wraps one HttpClient for calls to a ConnectWise Manage REST endpoint. Configure must run first:
 * it builds the versioned base URL and stores Basic credentials, an Accept header and a clientId
 * header on the client's default headers, which every later request reuses. TestConnectionAsync
 * checks those settings against the system info endpoint and turns every failure into a message
 * rather than an exception. The list methods each page through their endpoint 100 records at a
 * time, stop on a short or empty page or after 100 pages, and log and rethrow any HTTP or JSON
 * failure.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Serilog;

namespace DruidAdminTool.Services
{
    /// <summary>
    /// Service for interacting with ConnectWise Manage REST API
    /// API Documentation: https://developer.connectwise.com/Products/Manage/REST
    /// </summary>
    public class ConnectWiseApiService
    {
        /// <summary>
        /// One client per service instance, created in the constructor and never replaced. Its
        /// default headers carry the authentication state that Configure sets.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Empty until Configure runs; every request URL is built by appending a path to this
        /// value.
        /// </summary>
        private string _baseUrl = string.Empty;
        private string _companyId = string.Empty;
        private string _publicKey = string.Empty;
        private string _privateKey = string.Empty;
        /// <summary>
        /// Sent as the clientId request header on every call. Configure writes it after removing
        /// any earlier value.
        /// </summary>
        private const string ClientId = "YOUR_CONNECTWISE_CLIENT_ID";

        /// <summary>
        /// Case-insensitive matching lets camelCase JSON names such as id or inactiveFlag bind to
        /// the PascalCase properties of the response classes below.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public ConnectWiseApiService()
        {
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Configure API credentials and base URL
        /// </summary>
        public void Configure(string serverUrl, string companyId, string publicKey, string privateKey)
        {
            // Ensure URL starts with https://, also in place of a plain http://
            var normalizedUrl = serverUrl.TrimEnd('/');
            if (normalizedUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                normalizedUrl = normalizedUrl.Substring("http://".Length);
            if (!normalizedUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                normalizedUrl = "https://" + normalizedUrl;
            }

            _baseUrl = normalizedUrl + "/v4_6_release/apis/3.0";
            _companyId = companyId;
            _publicKey = publicKey;
            _privateKey = privateKey;

            // Set up Basic Authentication with format: companyId+publicKey:privateKey
            var credentials = $"{companyId}+{publicKey}:{privateKey}";
            // The credential string companyId+publicKey:privateKey is encoded as ASCII and then
            // Base64. With company C, public key P and private key K, the header value is Basic
            // followed by the Base64 of C+P:K. Any non-ASCII character in these parts becomes a
            // question mark before encoding.
            var authBytes = Encoding.ASCII.GetBytes(credentials);
            var authHeader = Convert.ToBase64String(authBytes);
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeader);
            // Clearing Accept before adding keeps repeated Configure calls from piling up
            // duplicate application/json entries. Authorization, by contrast, is simply replaced.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Required ClientId header for ConnectWise API
            _httpClient.DefaultRequestHeaders.Remove("clientId");
            // Add would append a second value if clientId were already present, so the preceding
            // Remove keeps exactly one value when Configure is called again.
            _httpClient.DefaultRequestHeaders.Add("clientId", ClientId);

            // Only the server and company ID go to the log; the keys are not written here.
            Log.Information("ConnectWise API configured for {Server}, Company: {CompanyId}", normalizedUrl, companyId);
        }

        /// <summary>
        /// Test connection to ConnectWise API
        /// </summary>
        public async Task<(bool success, string message)> TestConnectionAsync()
        {
            try
            {
                Log.Information("Testing ConnectWise connection to {BaseUrl}", _baseUrl);

                // Before Configure runs, _baseUrl is empty and this URL is just /system/info.
                // HttpClient without a BaseAddress rejects that relative URL with an exception,
                // which the general catch below reports.
                var response = await _httpClient.GetAsync($"{_baseUrl}/system/info");

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var systemInfo = JsonSerializer.Deserialize<ConnectWiseSystemInfo>(content, JsonOptions);
                    Log.Information("ConnectWise connection test successful - Version: {Version}", systemInfo?.Version);
                    // If the body deserializes to null or has no version, the message ends with an
                    // empty version instead of failing.
                    return (true, $"Connected to ConnectWise {systemInfo?.Version}");
                }

                var errorContent = await response.Content.ReadAsStringAsync();
                Log.Warning("ConnectWise connection test failed: {StatusCode} - {Error}", response.StatusCode, errorContent);

                // Provide more helpful error messages
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // 401 and 403 get specific hints; any other non-success status is reported by
                    // its enum name, for example NotFound.
                    return (false, "Authentication failed. Check your Company ID, Public Key, and Private Key.");
                }
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    return (false, "Access denied. Your API keys may not have sufficient permissions, or Client ID may be required.");
                }

                return (false, $"Connection failed: {response.StatusCode}");
            }
            catch (HttpRequestException ex)
            {
                // Network failures such as DNS or connection errors surface as
                // HttpRequestException. The general catch after it handles everything else,
                // including a JsonException from an unparsable success body, so this method never
                // throws.
                Log.Error(ex, "ConnectWise connection test failed with network error");
                return (false, $"Network error: {ex.Message}");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ConnectWise connection test failed with unexpected error");
                return (false, $"Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Get list of service boards
        /// Endpoint: GET /service/boards
        /// </summary>
        public async Task<List<ConnectWiseBoard>> GetBoardsAsync()
        {
            var boards = new List<ConnectWiseBoard>();

            try
            {
                Log.Information("Fetching service boards from ConnectWise");

                // Every list method here paginates the same way: it requests pages 1, 2 and so on
                // with pageSize 100, continuing only while a page comes back full. Example: 250
                // boards arrive as 100, 100 and 50, and fetching stops after the short third page;
                // exactly 200 boards need a third request, which returns an empty list.
                int page = 1;
                int pageSize = 100;
                bool hasMore = true;

                while (hasMore)
                {
                    var url = $"{_baseUrl}/service/boards?page={page}&pageSize={pageSize}";
                    var response = await _httpClient.GetAsync(url);
                    // A non-success status throws HttpRequestException, which the catch logs and
                    // rethrows, so boards from earlier pages are discarded rather than returned
                    // partially.
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    // Logs the raw JSON at Debug level, which is below the Information minimum set
                    // at startup, so this entry is not written unless that level is lowered.
                    Log.Debug("ConnectWise Boards API Response: {Json}", content);

                    var pageBoards = JsonSerializer.Deserialize<List<ConnectWiseBoard>>(content, JsonOptions);

                    if (pageBoards != null && pageBoards.Count > 0)
                    {
                        boards.AddRange(pageBoards);
                        Log.Information("Fetched {Count} boards (page {Page})", pageBoards.Count, page);
                        // page is advanced only after a non-empty page, so the limit check below
                        // counts pages that returned data.
                        page++;
                        hasMore = pageBoards.Count == pageSize;
                    }
                    else
                    {
                        hasMore = false;
                    }

                    // Safety check - max 100 pages
                    if (page > 100)
                    {
                        // After 100 full pages, page becomes 101 and the loop ends, capping the
                        // result at 10,000 boards even if the server has more.
                        Log.Warning("Reached maximum pagination limit for boards");
                        break;
                    }
                }

                Log.Information("Total boards found: {Count}", boards.Count);
                return boards;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch boards");
                throw;
            }
        }

        /// <summary>
        /// Get types for a specific board
        /// Endpoint: GET /service/boards/{boardId}/types
        /// </summary>
        public async Task<List<ConnectWiseBoardItem>> GetBoardTypesAsync(int boardId)
        {
            // These three public methods have a different parameter list from the private helper,
            // so each call binds to the (string, string, int) version. Each passes its full
            // endpoint URL plus a label used only in log messages.
            return await GetBoardItemsAsync($"{_baseUrl}/service/boards/{boardId}/types", "types", boardId);
        }

        /// <summary>
        /// Get subtypes for a specific board
        /// Endpoint: GET /service/boards/{boardId}/subtypes
        /// </summary>
        public async Task<List<ConnectWiseBoardItem>> GetBoardSubtypesAsync(int boardId)
        {
            return await GetBoardItemsAsync($"{_baseUrl}/service/boards/{boardId}/subtypes", "subtypes", boardId);
        }

        /// <summary>
        /// Get items for a specific board
        /// Endpoint: GET /service/boards/{boardId}/items
        /// </summary>
        public async Task<List<ConnectWiseBoardItem>> GetBoardItemsAsync(int boardId)
        {
            return await GetBoardItemsAsync($"{_baseUrl}/service/boards/{boardId}/items", "items", boardId);
        }

        /// <summary>
        /// Get statuses for a specific board
        /// Endpoint: GET /service/boards/{boardId}/statuses
        /// </summary>
        public async Task<List<ConnectWiseBoardStatus>> GetBoardStatusesAsync(int boardId)
        {
            var statuses = new List<ConnectWiseBoardStatus>();

            try
            {
                Log.Information("Fetching statuses for board {BoardId}", boardId);

                int page = 1;
                int pageSize = 100;
                bool hasMore = true;

                while (hasMore)
                {
                    var url = $"{_baseUrl}/service/boards/{boardId}/statuses?page={page}&pageSize={pageSize}";
                    var response = await _httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    var pageStatuses = JsonSerializer.Deserialize<List<ConnectWiseBoardStatus>>(content, JsonOptions);

                    if (pageStatuses != null && pageStatuses.Count > 0)
                    {
                        statuses.AddRange(pageStatuses);
                        page++;
                        hasMore = pageStatuses.Count == pageSize;
                    }
                    else
                    {
                        hasMore = false;
                    }

                    // The same 100-page cap as the board loop, but it stops silently without
                    // logging a warning.
                    if (page > 100) break;
                }

                Log.Information("Total statuses found for board {BoardId}: {Count}", boardId, statuses.Count);
                return statuses;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch statuses for board {BoardId}", boardId);
                throw;
            }
        }

        /// <summary>
        /// Get all priorities
        /// Endpoint: GET /service/priorities
        /// </summary>
        public async Task<List<ConnectWisePriority>> GetPrioritiesAsync()
        {
            var priorities = new List<ConnectWisePriority>();

            try
            {
                Log.Information("Fetching priorities from ConnectWise");

                int page = 1;
                int pageSize = 100;
                bool hasMore = true;

                while (hasMore)
                {
                    var url = $"{_baseUrl}/service/priorities?page={page}&pageSize={pageSize}";
                    var response = await _httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    var pagePriorities = JsonSerializer.Deserialize<List<ConnectWisePriority>>(content, JsonOptions);

                    if (pagePriorities != null && pagePriorities.Count > 0)
                    {
                        priorities.AddRange(pagePriorities);
                        page++;
                        hasMore = pagePriorities.Count == pageSize;
                    }
                    else
                    {
                        hasMore = false;
                    }

                    if (page > 100) break;
                }

                Log.Information("Total priorities found: {Count}", priorities.Count);
                return priorities;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch priorities");
                throw;
            }
        }

        /// <summary>
        /// Get companies (for CompanyForContacts selection)
        /// Endpoint: GET /company/companies
        /// </summary>
        public async Task<List<ConnectWiseCompany>> GetCompaniesAsync(string? searchName = null, int maxResults = 100)
        {
            var companies = new List<ConnectWiseCompany>();

            try
            {
                Log.Information("Fetching companies from ConnectWise (search: {Search})", searchName ?? "all");

                int page = 1;
                // pageSize is capped at 100 and shrinks for smaller limits, so a maxResults of 30
                // requests pages of 30. With zero or a negative maxResults, the while condition is
                // false at once and an empty list is returned without any request.
                int pageSize = Math.Min(maxResults, 100);
                bool hasMore = true;

                // The loop also stops once enough companies are collected. With maxResults 250 it
                // fetches three pages of 100, and the Take at the end trims the 300 to 250.
                while (hasMore && companies.Count < maxResults)
                {
                    var url = $"{_baseUrl}/company/companies?page={page}&pageSize={pageSize}";
                    if (!string.IsNullOrWhiteSpace(searchName))
                    {
                        // Backslashes are doubled before quotes are escaped, so the backslash
                        // added in front of a quote is not itself doubled; it's becomes it\'s
                        // inside the quoted like pattern. The whole condition is then URL-encoded
                        // so that spaces, percent signs and quotes survive the query string.
                        var safeName = searchName.Replace("\\", "\\\\").Replace("'", "\\'");
                        url += "&conditions=" + Uri.EscapeDataString($"name like '%{safeName}%'");
                    }

                    var response = await _httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    var pageCompanies = JsonSerializer.Deserialize<List<ConnectWiseCompany>>(content, JsonOptions);

                    if (pageCompanies != null && pageCompanies.Count > 0)
                    {
                        companies.AddRange(pageCompanies);
                        page++;
                        hasMore = pageCompanies.Count == pageSize;
                    }
                    else
                    {
                        hasMore = false;
                    }

                    if (page > 100) break;
                }

                Log.Information("Total companies found: {Count}", companies.Count);
                // Take is needed because whole pages are appended, which can overshoot maxResults.
                return companies.Take(maxResults).ToList();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch companies");
                throw;
            }
        }

        /// <summary>
        /// Get members (technicians/dispatchers) for filter dropdowns
        /// Endpoint: GET /system/members
        /// </summary>
        public async Task<List<ConnectWiseMember>> GetMembersAsync()
        {
            var members = new List<ConnectWiseMember>();

            try
            {
                Log.Information("Fetching members from ConnectWise");

                int page = 1;
                int pageSize = 100;
                bool hasMore = true;

                while (hasMore)
                {
                    // The inactiveFlag=false condition limits the list to members not flagged
                    // inactive. It is placed in the query without URL encoding.
                    var url = $"{_baseUrl}/system/members?page={page}&pageSize={pageSize}&conditions=inactiveFlag=false";
                    var response = await _httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    var pageMembers = JsonSerializer.Deserialize<List<ConnectWiseMember>>(content, JsonOptions);

                    if (pageMembers != null && pageMembers.Count > 0)
                    {
                        members.AddRange(pageMembers);
                        page++;
                        hasMore = pageMembers.Count == pageSize;
                    }
                    else
                    {
                        hasMore = false;
                    }

                    if (page > 100) break;
                }

                Log.Information("Total members found: {Count}", members.Count);
                return members;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch members");
                throw;
            }
        }

        /// <summary>
        /// Generic method to fetch board items (types, subtypes, items)
        /// </summary>
        private async Task<List<ConnectWiseBoardItem>> GetBoardItemsAsync(string baseUrl, string itemType, int boardId)
        {
            var items = new List<ConnectWiseBoardItem>();

            try
            {
                Log.Information("Fetching {ItemType} for board {BoardId}", itemType, boardId);

                int page = 1;
                int pageSize = 100;
                bool hasMore = true;

                while (hasMore)
                {
                    // baseUrl here is the full endpoint URL passed in by the public overloads, not
                    // the service's _baseUrl; only the paging parameters are appended.
                    var url = $"{baseUrl}?page={page}&pageSize={pageSize}";
                    var response = await _httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    var pageItems = JsonSerializer.Deserialize<List<ConnectWiseBoardItem>>(content, JsonOptions);

                    if (pageItems != null && pageItems.Count > 0)
                    {
                        items.AddRange(pageItems);
                        page++;
                        hasMore = pageItems.Count == pageSize;
                    }
                    else
                    {
                        hasMore = false;
                    }

                    if (page > 100) break;
                }

                // itemType only labels log entries; every endpoint is deserialized into the same
                // ConnectWiseBoardItem shape.
                Log.Information("Total {ItemType} found for board {BoardId}: {Count}", itemType, boardId, items.Count);
                return items;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch {ItemType} for board {BoardId}", itemType, boardId);
                throw;
            }
        }
    }

    #region ConnectWise API Response Models

    /// <summary>
    /// System info response from /system/info endpoint
    /// </summary>
    public class ConnectWiseSystemInfo
    {
        /// <summary>
        /// All members are nullable; TestConnectionAsync reads only Version.
        /// </summary>
        public string? Version { get; set; }
        public bool? IsCloud { get; set; }
        public string? ServerTimeZone { get; set; }
        public List<ConnectWiseLicenseBit>? LicenseBits { get; set; }
        public string? CloudRegion { get; set; }
    }

    /// <summary>
    /// License bit information
    /// </summary>
    public class ConnectWiseLicenseBit
    {
        public string? Name { get; set; }
        public bool ActiveFlag { get; set; }
    }

    public class ConnectWiseBoard
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool InactiveFlag { get; set; }
        public string? LocationId { get; set; }
        public string? BusinessUnitId { get; set; }

        /// <summary>
        /// ToString returns Name, so list controls that display items by ToString, such as combo
        /// boxes without a display member, show the board name.
        /// </summary>
        public override string ToString() => Name;
    }

    public class ConnectWiseBoardItem
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool InactiveFlag { get; set; }
        public ConnectWiseReference? Board { get; set; }

        public override string ToString() => Name;
    }

    public class ConnectWiseBoardStatus
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool InactiveFlag { get; set; }
        public bool ClosedStatus { get; set; }
        public int SortOrder { get; set; }
        public string? StatusIndicator { get; set; }
        public ConnectWiseReference? Board { get; set; }

        public override string ToString() => Name;
    }

    public class ConnectWisePriority
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string? Color { get; set; }
        public int SortOrder { get; set; }
        public bool DefaultFlag { get; set; }

        public override string ToString() => Name;
    }

    public class ConnectWiseCompany
    {
        public int Id { get; set; }
        public string Identifier { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public ConnectWiseReference? Status { get; set; }
        public string? PhoneNumber { get; set; }
        public string? Website { get; set; }
        public ConnectWiseReference? Territory { get; set; }

        /// <summary>
        /// Shows the name and identifier together; for example, Name North and Identifier N1 give
        /// North (N1), which tells apart companies with similar names.
        /// </summary>
        public override string ToString() => $"{Name} ({Identifier})";
    }

    /// <summary>
    /// Has no ToString override, so a control that shows items by ToString displays the type name
    /// unless a display member is set.
    /// </summary>
    public class ConnectWiseMember
    {
        public int Id { get; set; }
        public string Identifier { get; set; } = string.Empty;
        public string FullName { get; set; } = string.Empty;
        public string? PrimaryEmail { get; set; }
    }

    #endregion
}
