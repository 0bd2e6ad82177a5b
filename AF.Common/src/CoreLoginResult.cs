namespace AF.Common
{
    /// <summary>
    /// The service's answer to a login; Error is set when the login failed.
    /// </summary>
    public class CoreLoginResult
    {
        public string Error { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public int SectorId { get; set; }
        public int DivisionId { get; set; }
        public string DivisionName { get; set; }
        public string DivisionAddress { get; set; }
        public int ContactId { get; set; }
        public int CountryId { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string DivisionWorkTelephone { get; set; }
        public AppFeature[] AppFeatures { get; set; }
    }
}
