/// <summary>
/// Carries an arena season; constructing one sends it straight away, and Send only wraps the
/// constructor.
/// </summary>
public class MessageSetSeason : Message
{
  public Arena.Season arenaSeason;
  
  public MessageSetSeason(Arena.Season season)
  {
    arenaSeason = season;
    
    SendMessage();
  }
  
  public static MessageSetSeason Send(Arena.Season season)
  {
    return new MessageSetSeason(season);
  }
}
