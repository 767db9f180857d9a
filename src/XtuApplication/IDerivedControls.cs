using System.Collections.Generic;
using BravaRex.HardwareAccess;

namespace BravaRex.XtuApplication
{
    /*
     * To leverage the XTU architecture to cause changes to tuning controls by running application
     * interface code written by the control maintainer, it is necessary to support "derived
     * controls". This interface allows external software components to be integrated into XTU
     * and can cause control changes based on whatever control setting algorithm and tuning control
     * visibility behaviors are written into the software.
    */
    public interface IDerivedControls
    {
        /*
         * List (IEnumerable) of the controls supported by the software and a "HandlerId" value that XTU can use
         * to call the proper derived control's method.
         */
        IEnumerable<ProposableTuningControl> AvailableControls { get; }
        /*
         * XTU periodically polls the list of available controls supported by the DLL. The DLL receives
         * the control front-end values which reflect the current tuning state of XTU and it
         * can use any relevant platform data to apply its derived control behaviors.
         */
        IEnumerable<ProposableTuningControl> UpdateDerivedControls(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, IPlatformInformation platformInfo);
    }
}
