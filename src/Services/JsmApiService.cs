/*
 * Wraps a single HttpClient for calls to a JSM instance's REST API. Configure must run first: it
 * stores the instance URL and installs a Basic Authorization header on the shared client, which
 * every later request carries. TestConnectionAsync makes one request and returns a (success,
 * message) pair instead of throwing. GetServiceDesksAsync, GetRequestTypesAsync and
 * GetAssignableUsersAsync page through results 50 at a time, log and rethrow any failure, and stop
 * at an offset cap. The classes at the end are the JSON shapes those pages deserialize into.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Serilog;

namespace DruidAdminTool.Services
{
    /// <summary>
    /// Service for interacting with Jira Service Management API
    /// </summary>
    public class JsmApiService
    {
        /// <summary>
        /// One client for the life of the service, so the headers set by Configure apply to all
        /// requests.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Empty until Configure runs. Every request method builds its URL from this value, so
        /// Configure must be called first.
        /// </summary>
        private string _instanceUrl = string.Empty;
        private string _authEmail = string.Empty;
        private string _apiToken = string.Empty;

        public JsmApiService()
        {
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Configures the API client
        /// </summary>
        public void Configure(string instanceUrl, string authEmail, string apiToken)
        {
            // Trailing slashes are trimmed because each request appends a path starting with '/';
            // an instance URL ending in a slash would otherwise produce a doubled slash before
            // rest.
            _instanceUrl = instanceUrl.TrimEnd('/');
            _authEmail = authEmail;
            _apiToken = apiToken;

            // Basic auth: email:apiToken
            string credentials = $"{authEmail}:{apiToken}";
            // ASCII encoding turns any non-ASCII character in the email or token into '?' before
            // the Base64 step.
            string encoded = Convert.ToBase64String(Encoding.ASCII.GetBytes(credentials));

            // Assignment replaces any earlier Authorization value, so calling Configure again
            // switches the credentials for every later request.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encoded);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Tests the connection to JSM API using /servicedesk endpoint
        /// </summary>
        public async Task<(bool success, string message)> TestConnectionAsync()
        {
            try
            {
                Log.Information("Testing JSM connection to {InstanceUrl}", _instanceUrl);

                // Test API access with /servicedesk
                var response = await _httpClient.GetAsync($"{_instanceUrl}/rest/servicedeskapi/servicedesk");

                // Any 2xx status counts as success; the response body is not inspected.
                if (response.IsSuccessStatusCode)
                {
                    Log.Information("JSM connection test successful");
                    return (true, "Connection successful!");
                }
                else
                {
                    // The error body goes only to the log. The returned message carries just the
                    // status name, so a 401 gives "Connection failed: Unauthorized".
                    var errorContent = await response.Content.ReadAsStringAsync();
                    Log.Warning("JSM connection test failed: {StatusCode} - {Error}",
                        response.StatusCode, errorContent);
                    return (false, $"Connection failed: {response.StatusCode}");
                }
            }
            catch (HttpRequestException ex)
            {
                // This catch comes before the general one, so transport failures such as an
                // unreachable host get their own "Network error" text; every other exception falls
                // to the next catch.
                Log.Error(ex, "JSM connection test failed with network error");
                return (false, $"Network error: {ex.Message}");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "JSM connection test failed with unexpected error");
                return (false, $"Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Retrieves service desks from JSM
        /// </summary>
        public async Task<List<ServiceDeskInfo>> GetServiceDesksAsync()
        {
            // Pages accumulate here. A failure on any page discards the pages already fetched,
            // because the method rethrows instead of returning.
            var serviceDesks = new List<ServiceDeskInfo>();

            try
            {
                Log.Information("Fetching service desks from {InstanceUrl}", _instanceUrl);

                // Offset paging: start moves by limit after each page. Example: 120 desks arrive
                // as pages at start 0, 50 and 100, and the third page's last-page flag ends the
                // loop.
                int start = 0;
                const int limit = 50;
                bool isLastPage = false;

                while (!isLastPage)
                {
                    var url = $"{_instanceUrl}/rest/servicedeskapi/servicedesk?start={start}&limit={limit}";
                    var response = await _httpClient.GetAsync(url);
                    // A non-2xx status throws here; the catch below logs it and rethrows.
                    response.EnsureSuccessStatusCode();

                    var responseContent = await response.Content.ReadAsStringAsync();
                    Log.Debug("JSM API Response: {Json}", responseContent);

                    // Case-insensitive matching lets JSON names such as isLastPage and values bind
                    // to the PascalCase properties.
                    var listResponse = JsonSerializer.Deserialize<ServiceDeskListResponse>(
                        responseContent,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    // An empty or missing Values list adds nothing but does not end the loop; only
                    // the last-page flag or the cap stops it.
                    if (listResponse?.Values != null && listResponse.Values.Count > 0)
                    {
                        serviceDesks.AddRange(listResponse.Values);
                        Log.Information("Fetched {Count} service desks (page starting at {Start})",
                            listResponse.Values.Count, start);
                    }

                    // A null response or a missing flag counts as the last page, so a body without
                    // isLastPage yields one page only.
                    isLastPage = listResponse?.IsLastPage ?? true;
                    // The cap is checked after the increment, so pages are requested at start 0
                    // through 10000 before the loop breaks: at most 201 pages and 10,050 items.
                    start += limit;

                    // Safety limit
                    if (start > 10000)
                    {
                        Log.Warning("Reached maximum pagination limit for service desks");
                        break;
                    }
                }

                Log.Information("Total service desks found: {Count}", serviceDesks.Count);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch service desks");
                // A bare throw keeps the original stack trace, so callers see the underlying HTTP
                // or JSON exception.
                throw;
            }

            return serviceDesks;
        }

        /// <summary>
        /// Retrieves request types for a service desk
        /// </summary>
        public async Task<List<RequestTypeInfo>> GetRequestTypesAsync(int serviceDeskId)
        {
            // Follows the same paging, cap and error rules as GetServiceDesksAsync, scoped to one
            // service desk whose id goes into the path.
            var requestTypes = new List<RequestTypeInfo>();

            try
            {
                Log.Information("Fetching request types for service desk {ServiceDeskId}", serviceDeskId);

                int start = 0;
                const int limit = 50;
                bool isLastPage = false;

                while (!isLastPage)
                {
                    var url = $"{_instanceUrl}/rest/servicedeskapi/servicedesk/{serviceDeskId}/requesttype?start={start}&limit={limit}";
                    var response = await _httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var responseContent = await response.Content.ReadAsStringAsync();
                    Log.Debug("JSM Request Types API Response: {Json}", responseContent);

                    var listResponse = JsonSerializer.Deserialize<RequestTypeListResponse>(
                        responseContent,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    if (listResponse?.Values != null && listResponse.Values.Count > 0)
                    {
                        requestTypes.AddRange(listResponse.Values);
                        Log.Information("Fetched {Count} request types (page starting at {Start})",
                            listResponse.Values.Count, start);
                    }

                    isLastPage = listResponse?.IsLastPage ?? true;
                    start += limit;

                    // Safety limit
                    if (start > 10000)
                    {
                        Log.Warning("Reached maximum pagination limit for request types");
                        break;
                    }
                }

                Log.Information("Total request types found for service desk {ServiceDeskId}: {Count}",
                    serviceDeskId, requestTypes.Count);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch request types for service desk {ServiceDeskId}", serviceDeskId);
                throw;
            }

            return requestTypes;
        }

        /// <summary>
        /// Retrieves assignable users for a project
        /// </summary>
        public async Task<List<JiraUserInfo>> GetAssignableUsersAsync(string projectKey)
        {
            var users = new List<JiraUserInfo>();

            try
            {
                Log.Information("Fetching assignable users for project {ProjectKey}", projectKey);

                // This endpoint returns a bare JSON array with no last-page flag, so the end of
                // the data is inferred from page size.
                int startAt = 0;
                const int maxResults = 50;
                bool isLastPage = false;

                while (!isLastPage)
                {
                    var url = $"{_instanceUrl}/rest/api/3/user/assignable/search?project={projectKey}&startAt={startAt}&maxResults={maxResults}";
                    var response = await _httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    var responseContent = await response.Content.ReadAsStringAsync();
                    Log.Debug("Assignable Users API Response: {Json}", responseContent);

                    var userList = JsonSerializer.Deserialize<List<JiraUserInfo>>(
                        responseContent,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    // startAt advances only on non-empty pages. A short page ends the loop: 120
                    // users arrive as 50, 50 and 20, and the 20 stops it. With exactly 100 users,
                    // the third request returns an empty array and the else branch ends the loop.
                    if (userList != null && userList.Count > 0)
                    {
                        users.AddRange(userList);
                        Log.Information("Fetched {Count} assignable users (page starting at {Start})",
                            userList.Count, startAt);
                        startAt += maxResults;
                        isLastPage = userList.Count != maxResults;
                    }
                    else
                    {
                        isLastPage = true;
                    }

                    // Safety limit
                    if (startAt > 10000)
                    {
                        Log.Warning("Reached maximum pagination limit for assignable users");
                        break;
                    }
                }

                Log.Information("Total assignable users found for project {ProjectKey}: {Count}",
                    projectKey, users.Count);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to fetch assignable users for project {ProjectKey}", projectKey);
                throw;
            }

            return users;
        }
    }

    #region JSM API Response Models

    /// <summary>
    /// One page of /rest/servicedeskapi/servicedesk
    /// </summary>
    public class ServiceDeskListResponse
    {
        /// <summary>
        /// Null when the body lacks the flag, which the paging loop reads as the last page.
        /// </summary>
        public bool? IsLastPage { get; set; }
        public List<ServiceDeskInfo>? Values { get; set; }
    }

    /// <summary>
    /// One page of /rest/servicedeskapi/servicedesk/{id}/requesttype
    /// </summary>
    public class RequestTypeListResponse
    {
        /// <summary>
        /// Mirrors ServiceDeskListResponse: a null IsLastPage ends paging, and a null Values adds
        /// nothing.
        /// </summary>
        public bool? IsLastPage { get; set; }
        public List<RequestTypeInfo>? Values { get; set; }
    }

    /// <summary>
    /// ToString formats a desk as "ProjectName (ProjectKey)", for example "Support (SUP)".
    /// </summary>
    public class ServiceDeskInfo
    {
        /// <summary>
        /// The API sends ids as strings; callers parse them with int.TryParse.
        /// </summary>
        public string Id { get; set; } = string.Empty;
        public string ProjectKey { get; set; } = string.Empty;
        public string ProjectName { get; set; } = string.Empty;

        public override string ToString() => $"{ProjectName} ({ProjectKey})";
    }

    /// <summary>
    /// ToString returns only Name, so two request types with the same name print identically.
    /// </summary>
    public class RequestTypeInfo
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;

        public override string ToString() => Name;
    }

    /// <summary>
    /// Active is false whenever the JSON omits it, since that is the default for bool.
    /// </summary>
    public class JiraUserInfo
    {
        public string AccountId { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string EmailAddress { get; set; } = string.Empty;
        public bool Active { get; set; }
    }

    #endregion
}
