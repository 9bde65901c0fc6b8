/*
 * Runs a chat-based lottery while enabled. A client whose player has the admin role waits, then
 * keeps broadcasting candidate requests. Each eligible player answers privately with a chance of
 * one in RandomRange, and the range shrinks toward 1 until an answer arrives. The admin then picks
 * a random candidate and broadcasts the winner. Each client running this entity shows the name
 * through its visualizers, and the winner's own client, after the finish animation, swaps its
 * player role for the winner role and shows a message. Handlers are added on enable and removed on
 * disable, and disabling hides the visuals.
 */
using SelviVio.Activities.Modules.Lottery.Components;
using SelviVio.Activities.Modules.Lottery.Model.Data;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Entities;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication;
using System.Collections;
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.EnumLib.Model.Interfaces;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SelviVio.Activities.Modules.Lottery.Entities
{
  public class LotteryEntity : BaseEntity, IWithEnumAttributes
  {
    [SerializeField] private float _requestCandidatesDelay = 10f;
    [SerializeField] private float _requestCandidatesTimeout = 2f;
    [SerializeField] private int _startRandomRange = 20;
    [SerializeField] private float _finishDuration = 5f;
    
    [PlayerRoleEnum]
    [SerializeField] private int _lotteryPlayerRoleId;
    [PlayerRoleEnum]
    [SerializeField] private int _lotteryWinnerRoleId;
    [PlayerRoleEnum]
    [SerializeField] private int _lotteryAdminRoleId;

    [SerializeField] private List<LotteryVisualizer> _lotteryVisualizers;
    
    /// <summary>
    /// Holds the answers collected in the current run; the holding coroutine clears it at its start
    /// and LotteryCandidateHandler fills it.
    /// </summary>
    private readonly List<LotteryCandidateData> _candidates = new List<LotteryCandidateData>();

    private void OnEnable()
    {
      AddHandlers();
      VisualizeStartLottery();
      StartLotteryHoldingIfCan();
    }

    private void OnDisable()
    {
      RemoveHandlers();
      HideVisualization();
    }

    private void AddHandlers()
    {
      ChatService.DataEvents.AddHandler<RequestCandidatesData>(RequestCandidatesHandler);
      ChatService.DataEvents.AddHandler<LotteryCandidateData>(LotteryCandidateHandler);
      ChatService.DataEvents.AddHandler<LotteryWinnerData>(LotteryWinnerHandler);
    }

    private void RemoveHandlers()
    {
      ChatService.DataEvents.RemoveHandler<RequestCandidatesData>(RequestCandidatesHandler);
      ChatService.DataEvents.RemoveHandler<LotteryCandidateData>(LotteryCandidateHandler);
      ChatService.DataEvents.RemoveHandler<LotteryWinnerData>(LotteryWinnerHandler);
    }

    private void LotteryCandidateHandler(LotteryCandidateData data) => _candidates.Add(data);

    private void LotteryWinnerHandler(LotteryWinnerData data)
    {
      VisualizeFinishLottery(data.WinnerName);
      
      // Only the winner's client changes its role, and only after the finish animation's duration
      // has passed.
      if (data.WinnerUserId == UsersModel.CurrentUserId)
        this.CallAfter(_finishDuration, ProcessWin);
    }

    private void VisualizeStartLottery()
    {
      _lotteryVisualizers.ForEach(v => v.VisualizeStartLottery());
    }

    private void VisualizeFinishLottery(string playerName)
    {
      _lotteryVisualizers.ForEach(v => v.VisualizeFinishLottery(playerName, _finishDuration));
    }

    private void HideVisualization()
    {
      _lotteryVisualizers.ForEach(v => v.HideVisualization());
    }

    private void StartLotteryHoldingIfCan()
    {
      // Only a client whose player has the admin role runs the draw.
      if (UsersModel.HasCurrentPlayerRole(_lotteryAdminRoleId))
        StartCoroutine(LotteryHoldingCoroutine());
    }
    
    private void RequestCandidatesHandler(RequestCandidatesData data)
    {
      // Each eligible player answers independently with probability 1/RandomRange, since
      // Random.Range excludes its upper bound. With 20, about one player in twenty answers; with
      // 1, every eligible player answers.
      if (CanCurrentPlayerBeCandidate() && Random.Range(0, data.RandomRange) == 0)
        SendCandidateTo(data.SenderUserId);
    }

    /// <summary>
    /// Players who already hold the winner role are excluded, so a past winner is not picked again.
    /// </summary>
    private bool CanCurrentPlayerBeCandidate() => 
      UsersModel.HasCurrentPlayerRole(_lotteryPlayerRoleId) && !UsersModel.HasCurrentPlayerRole(_lotteryWinnerRoleId);

    private void ProcessWin()
    {
      SendPlayerRoleWinner();
      Message.Show("actv.WonLottery", "cmn.Cool");
    }

    private void SendPlayerRoleWinner()
    {
      // The player role bit is cleared and the winner role bit is set on the current mask; the
      // updated role object is then sent to the session.
      var mask = UsersModel.CurrentPlayerRoleMask;
      mask = BitMaskUtil.Remove(mask, _lotteryPlayerRoleId);
      mask = BitMaskUtil.Add(mask, _lotteryWinnerRoleId);

      UsersModel.CurrentPlayerRole.Mask = mask;

      CommunicationSystem.SendSessionUser(UsersModel.CurrentPlayerRole);
    }

    private IEnumerator LotteryHoldingCoroutine()
    {
      var randomRange = _startRandomRange;
      _candidates.Clear();

      // The first request goes out only after _requestCandidatesDelay plus one
      // _requestCandidatesTimeout.
      yield return this.GetWaitForSeconds(_requestCandidatesDelay);

      // Requests continue as long as no answer has arrived.
      while (_candidates.Count == 0)
      {
        yield return this.GetWaitForSeconds(_requestCandidatesTimeout);
        
        SendRequestCandidates(randomRange);
        // The range drops by one per round but never below 1. Starting at 20, rounds use 20, 19,
        // 18 and so on, and from round 20 every eligible player answers.
        randomRange = Mathf.Clamp(randomRange - 1, 1, _startRandomRange);
      }
      
      DetermineAndSendWinner(_candidates);
    }

    private static void SendRequestCandidates(int randomRange) => ChatService.SendHiddenPublic(new RequestCandidatesData{RandomRange = randomRange});

    private static void SendCandidateTo(int requesterUserId)
    {
      var name = UsersModel.CurrentBadge.Name;
      ChatService.SendHiddenPrivate(requesterUserId, new LotteryCandidateData{Name = name});
    }
    
    private static void DetermineAndSendWinner(IList<LotteryCandidateData> candidates)
    {
      // Picks one of the gathered answers at random and broadcasts its sender id and name as the
      // winner.
      var candidate = candidates.GetRandomFrom();
      ChatService.SendHiddenPublic(new LotteryWinnerData{WinnerUserId = candidate.SenderUserId, WinnerName = candidate.Name});
    }
  }
}
