/// <summary>
/// Three outcomes for a star rating: new, unchanged, or a new best.
/// </summary>
public enum StarRating
{
    NewRating,
    Unchanged,
    NewBest
}
