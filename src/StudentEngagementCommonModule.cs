/*
 * Zenject installer with no bindings, so installing it adds nothing to the container it is
 * installed into.
 */
using Lanvania.Framework.ServerCommunication;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Primitives;
using Lanvania.Services.RequestsAndResponses;
using UnityEngine;
using Uniject;
using Zenject;

public class StudentEngagementCommonModule : Installer
{
}
