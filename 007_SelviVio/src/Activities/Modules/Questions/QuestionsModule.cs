/*
 * Declares the questions activities module as an empty subclass of BaseActivitiesModule
 * parameterized with itself, so its behavior comes entirely from that base class.
 */
using SelviVio.Activities.Entities;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Skirmish.Entities;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Core;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;

namespace SelviVio.Activities.Modules.Questions {

    public class QuestionsModule : BaseActivitiesModule<QuestionsModule> {

    }

}
