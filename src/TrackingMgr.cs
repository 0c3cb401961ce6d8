/*
 * Reports game analytics through LoopFramework.LoopWrapper. Each method creates a tracking event
 * from a TrackingEvents id, adds named integer parameters (many converted from TrackingEvents
 * enums) and sends it. Several methods also read the high score, gold or inventory from
 * ProfileMgr. The constructor registers the federation callback, so every connect result is
 * reported.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackingMgr : Singleton<TrackingMgr>
{
    string AchievementPrefix = "TRACKING_ACHIEVEMENTS_";
    public TrackingMgr()
    {
        Singleton<LoopFramework.LoopWrapper>.Instance.RegisterConnectToFedCallback(ConnectFoFedCallback);
    }

    public void ConnectFoFedCallback(int status)
    {
        Debug.Log("GameService Federation callback");

        TrackingEvents.TRACKING_INTERACTION_RESULT result;
        // Status 0 counts as success and any other value as failure.
        if (status == 0)
        {
            result = TrackingEvents.TRACKING_INTERACTION_RESULT.TRACKING_INTERACTION_RESULT_SUCCESS;
        }
        else
        {
            result = TrackingEvents.TRACKING_INTERACTION_RESULT.TRACKING_INTERACTION_RESULT_FAILURE;
        }

        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_CONNECT_TO_FED_SERVICES);
        evt.AddParameter("interaction_result", (int)result);
        evt.Send();
    }

    public void SendTrackingRateGame(TrackingEvents.TRACKING_RATE_OPTIONS rateOption)
    {
        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_RATE_THE_GAME);
        evt.AddParameter("rate_options", (int)rateOption);

        evt.Send();
    }

    public void SendTrackingSpentCurrency(TrackingEvents.TRACKING_ITEM_NAME item_name, int number, int price, int progress, TrackingEvents.TRACKING_SCREEN location, TrackingEvents.TRACKING_SPEND_ACTION action)
    {
        Debug.Log("TrackingMgr Sending Spend Tracker");
        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_CURRENCY_SPENT);
        // Enum parameters go out as their int values.
        evt.AddParameter("item_name", (int)item_name);
        evt.AddParameter("item_number", number);
        evt.AddParameter("price", price);
        evt.AddParameter("progress_index", progress);
        // The price is sent twice, under price and under soft_currency1_spent.
        evt.AddParameter("soft_currency1_spent", price);
        evt.AddParameter("purchase_location", (int)location);
        evt.AddParameter("spend_action", (int)action);

        evt.Send();
    }

    public void SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE income_source,
        int income_step,
        int item_amount01,
        int item_amount02,
        TrackingEvents.TRACKING_ITEM_NAME item_name01,
        TrackingEvents.TRACKING_ITEM_NAME item_name02,
        int progress_index,
        int soft_currency1_earned)
    {
        Debug.Log("TrackingMgr Sending Income Tracker");
        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_CURRENCY_ITEM_INCOMES);

        // Two item slots are reported together, each with its own name and amount.
        evt.AddParameter("income_source", (int)income_source);
        evt.AddParameter("income_step", income_step);
        evt.AddParameter("item_amount01", item_amount01);
        evt.AddParameter("item_amount02", item_amount02);
        evt.AddParameter("item_name01", (int)item_name01);
        evt.AddParameter("item_name02", (int)item_name02);
        evt.AddParameter("progress_index", progress_index);
        evt.AddParameter("soft_currency1_earned", soft_currency1_earned);
        evt.Send();
    }

    public void SendTrackingProgression()
    {
        Debug.Log("TrackingMgr Sending Progression Tracking");

        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_PROGRESSION);
        // The high score is floored to an int for progress_index.
        evt.AddParameter("progress_index", (int)Mathf.Floor(ProfileMgr.Instance.ScoreRecorder.GetHighScore()));
        evt.Send();
    }

    public void SendTrackingLoading(TrackingEvents.TRACKING_ACTION_NAME action, int time)
    {
        Debug.Log("TrackingMgr Sending Loading Tracker");

        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_LOADING_TIMES);
        // time is sent as given, so its unit is whatever the caller uses.
        evt.AddParameter("action_name", (int)action);
        evt.AddParameter("time_spent", time);

        evt.Send();
    }

    public void SendInventoryStatus(TrackingEvents.TRACKING_INVENTORY_TRIGGER trigger)
    {
        Debug.Log("TrackingMgr Sending Inventory Tracking");

        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_INVENTORY_STATUS);

        // Owned items are the unlocked flowers plus the unlocked themes.
        int amount = ProfileMgr.Instance.Inventory.GetFlowerUnlockedList().Count + ProfileMgr.Instance.Inventory.GetThemUnlockedList().Count;

        // int.Parse throws a FormatException if the hash version is not integer text, and the
        // event is then not sent.
        evt.AddParameter("crm_game_version", int.Parse(GameDB.Instance.GetHashVersion()));
        evt.AddParameter("inventory_trigger", (int)trigger);
        evt.AddParameter("items_owned_amount", amount);
        // Here the high score is cast, which truncates toward zero; for non-negative scores this
        // matches the floor in SendTrackingProgression.
        evt.AddParameter("progress_index", (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore());
        evt.AddParameter("soft_currency1_balance", ProfileMgr.Instance.Inventory.TotalGold);

        evt.Send();
    }

    public void SendTrackingMissionPlayer(TrackingEvents.TRACKING_RESULT result, TrackingEvents.TRACKING_RESULT_PARAM param, int timespent, int mode, int stage, int height,
        int maxCombo, int useRevive)
    {
        Debug.Log("devuser TrackingMgr Sending Mission Tracking");

        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_SINGLE_MISSION_PLAYED);
        evt.AddParameter("result", (int)result);
        evt.AddParameter("result_param", (int)param);
        evt.AddParameter("time_spent", timespent);
        evt.AddParameter("mode", mode);
        evt.AddParameter("stage", stage);
        // The height argument is sent under the score key.
        evt.AddParameter("score", height);
        evt.AddParameter("max_combo", maxCombo);
        evt.AddParameter("use_revive", useRevive);
        evt.AddParameter("progress_index", (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore());
        // Gold comes from the score recorder, not from the method's arguments.
        evt.AddParameter("soft_currency1_earned", ProfileMgr.Instance.ScoreRecorder.Gold);
        evt.Send();
    }

    public void SendTrackingTutorial(TrackingEvents.TRACKING_TUTORIAL_ACTION action, TrackingEvents.TRACKING_TUTORIAL_PROGRESS progress)
    {
        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_TUTORIAL_INTERACTION);
        // Both tutorial values are sent as their enum ints.
        evt.AddParameter("tutorial_action", (int)action);
        evt.AddParameter("tutorial_progress", (int)progress);
        evt.Send();
    }

    public void SendTrackingVisitScreen(TrackingEvents.TRACKING_SCREEN screenfrom, TrackingEvents.TRACKING_SCREEN screento)
    {
        LoopFramework.LoopWrapper.TrackingEvent evt = Singleton<LoopFramework.LoopWrapper>.Instance.CreateTrackingEvent((int)TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_VISIT_SCREEN);
        // Both screens are sent as their enum ints, in from and to order.
        evt.AddParameter("screen_from", (int)screenfrom);
        evt.AddParameter("screen_to", (int)screento);
        evt.Send();
    }
}
