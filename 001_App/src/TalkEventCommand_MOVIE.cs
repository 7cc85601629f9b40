/*
 * Plays a movie chosen from parameters A and B, passes a coefficient derived from the percentage
 * in parameter C, and blocks until the controller stops playing the movie.
 */
using App;
using App.Core;

public sealed class TalkEventCommand_MOVIE : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.DataTableMovieID;

    protected override TalkEventCommandBase.ParameterType ParameterBType => TalkEventCommandBase.ParameterType.DataTableMovieIDCanBeNONE;

    protected override TalkEventCommandBase.ParameterType ParameterCType => TalkEventCommandBase.ParameterType.FloatDefaultMaxPercentage;

    TalkEventCommandBase.ParameterIndex JapaneseOrDefaultMovieIDParameterIndex => TalkEventCommandBase.ParameterIndex.A;
    TalkEventCommandBase.ParameterIndex EnglishOverrideMovieIDParameterIndex => TalkEventCommandBase.ParameterIndex.B;

    /// <summary>
    /// B is chosen only when it names a movie and the active language prefers English override
    /// movies; a NONE in B always falls back to A, whatever the language.
    /// </summary>
    TalkEventCommandBase.ParameterIndex MovieIDTargetParameterIndex
    {
        get
        {
            var englishOverrideMovieId = GetParameter<DataTableMovie.ID>(EnglishOverrideMovieIDParameterIndex);
            if (DataTableMovie.ID.NONE == englishOverrideMovieId)
            {
                return JapaneseOrDefaultMovieIDParameterIndex;
            }
            
            if (GameManager.Instance.ActiveLanguageDatum.PreferEnglishOverrideMovies)
            {
                return EnglishOverrideMovieIDParameterIndex;
            }

            return JapaneseOrDefaultMovieIDParameterIndex;
        }
    }
    /// <summary>
    /// Both parameters are read again on each access, so the language check happens at the moment
    /// StartExecution runs.
    /// </summary>
    DataTableMovie.ID MovieID => GetParameter<DataTableMovie.ID>(MovieIDTargetParameterIndex);

    public override void StartExecution()
    {
        var percentage = GetParameter<float>(TalkEventCommandBase.ParameterIndex.C);
        // Parameter C is a percentage, and MathUtils turns it into the coefficient handed to the
        // controller as randomX.
        var randomX = MathUtils.PercentageToCoefficient(percentage);

        ExecutionController.RequestPlayMovie(MovieID, randomX);
    }

    protected override bool DoesExecutionBlock => true;

    protected override bool IsExecutionComplete => !ExecutionController.IsPlayingMovie;
}
