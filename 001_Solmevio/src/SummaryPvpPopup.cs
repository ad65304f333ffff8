/// <summary>
/// The result of a finished challenge match that is not a draw (a draw is shown with the
/// opponent's-turn popup): the same challenge view, closed to end the turn.
/// </summary>
public class SummaryPvpPopup : OpponentsTurnPopup
{
}
