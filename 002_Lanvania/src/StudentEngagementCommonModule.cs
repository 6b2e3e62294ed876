using GalteLin.Mercury;
using Lanvania.Framework.Audio;
using Lanvania.Framework.ServerCommunication;
using ValneRex;
using ValneRex.Espanol;
using ValneRex.Espanol3D;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Support;
using Lanvania.Mercury.Models;
using Lanvania.Mercury.Player;
using Lanvania.Mercury.Controllers;
using Lanvania.Services.RequestsAndResponses;
using Lanvania.Services.RequestsAndResponses.Unity;
using UnityEngine;
using Uniject;
using GalteLin;
using QuaviTix.Unity.Manager;
using Zenject;
using Lanvania.Unity3D;
using Lanvania.Espanol3D.UI;
using Lanvania.Espanol3D.Avatar;
using Lanvania.Unity3D.Test;
using Lanvania.Unity;
using Lanvania.Automation.Espanol;

public class StudentEngagementCommonModule : Installer
{
}
