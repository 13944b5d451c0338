namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// json.php's reply; Input names the field an error is about.
    /// </summary>
    public class ApiResponseRegister : IAPIResponse
    {
        public bool Succeed { get; set; }
        public string Error { get; set; }
        public string Input { get; set; }
    }
}
