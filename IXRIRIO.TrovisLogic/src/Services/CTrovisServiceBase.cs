/*
 * Base for services: keeps the required application info and casts its "ApplicationRemoteControl"
 * value once, at construction; a value of another type makes that cast throw.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;

namespace IXRIRIO.TrovisLogic.Services
{

  public abstract class CTrovisServiceBase
  {

    protected IApplicationInfo applicationInfo { get; }
    protected IApplicationRemoteControl applicationRemoteControl { get; }

    public CTrovisServiceBase(IApplicationInfo a_applicationInfo)
    {
      applicationInfo = a_applicationInfo ?? throw new ArgumentNullException("The IApplicationInfo argument may not be null!");
      applicationRemoteControl = (IApplicationRemoteControl)applicationInfo.getAdditionalValue("ApplicationRemoteControl");
    }
  }
}
