namespace Core.Authentication.Model
{
    /// <summary>
    /// Asks the producer of a mix to approve its use by the user's company.
    /// </summary>
    public class ProducerMixRequest
    {
        public string MixUUID { get; set; }
    }
}
