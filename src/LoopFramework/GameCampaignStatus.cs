namespace LoopFramework
{
    /// <summary>
    /// The state of the game-campaign download as LoopWrapper.GetGameCampaignStatus reports it.
    /// LoopWrapper keeps that state in its ACTION_RESULT field gameCampaignStatus, and this enum
    /// names it for the game: READ is SUCCESSFUL, set when a received config is handed to the
    /// game. The other states keep their ACTION_RESULT numbers.
    /// </summary>
    public enum GameCampaignStatus
    {
        READ = (int)LoopWrapper.ACTION_RESULT.SUCCESSFUL
    }
}
