namespace DruidAdminTool.Services
{
    /// <summary>
    /// Id/name reference returned by ConnectWise Manage API lookups
    /// </summary>
    public class ConnectWiseReference
    {
        /// <summary>
        /// Identifier returned by the API lookup; carries no range check here.
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
