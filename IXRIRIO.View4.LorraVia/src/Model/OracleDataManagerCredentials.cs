namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// Where the Oracle order database is and how to log in; read from the encrypted JSON file
  /// LorraVia\OracleConnectionCredentials.json next to the add-on.
  /// </summary>
  public class OracleDataManagerCredentials {
    public static OracleDataManagerCredentials Empty => new OracleDataManagerCredentials();

    public string Host { get; set; }
    public string Password { get; set; }
    public int Port { get; set; }
    public string ServiceName { get; set; }
    public string TableName { get; set; }
    public string UserId { get; set; }
  }
}
