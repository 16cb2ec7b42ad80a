/*
 * Assigns a default name to a channel based on its I/O type. For TCP and MONITOR channels, the
 * name is a side prefix plus a protocol tag. For MBP and all other non-WIN232 types, the name is a
 * fixed base. In each of these cases the application's FindChannel is queried until an unused name
 * turns up, adding "_2", "_3" and so on. WIN232 channels take their COM port name unchanged.
 */
using System;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// helper functions that cannot be implementd by any Parser derived classes.
    /// DALLEVIK SCL library is used for Media Parser.
    /// </summary>
    public class DALLEVIKChannelHelper
    {
        /// <summary>
        /// Set a unique default name for the channel according to its type, protocol and gender.
        /// </summary>
        /// <param name="chan">DALLEVIK Channel obj</param>
        public static void SetDefaultName(DALLEVIKChannel chan)
        {
            // Every branch below assigns this before the final assignment to chan.Name.
            string newname;

            if ((chan.Type == WINIO_TYPE.TCP) || (chan.Type == WINIO_TYPE.MONITOR))
            {
                // strType is never set, so it adds nothing to the name or its suffixed forms.
                string strType = "";
                string stdProtocol = "";
                string stdSide = "";
                int iRetries;  
                // figure out name for the channel
                if (chan.Protocol == DALLEVIK_PROTOCOL.UNKNOWN)
                {
                    // if no protocol is defined, use the channel's defaults
                    stdSide = chan.GetChannelTypeString();
                    // With no protocol set, both the side and the protocol tag come from the
                    // channel's own defaults.
                    stdProtocol = chan.GetChannelDefaultProtocolName();
                }
                else
                {
                    // use supplied values
                    switch (chan.Protocol)
                    {
                        // The I101 to I104 cases set side "i", which a known gender replaces
                        // below. DNP and MB leave the side empty unless the gender supplies one.
                        case DALLEVIK_PROTOCOL.I101: 
                            stdSide = "i";
                            stdProtocol = "101";
                            break;
                        case DALLEVIK_PROTOCOL.I102:
                            stdSide = "i";
                            stdProtocol = "102";
                            break;
                        case DALLEVIK_PROTOCOL.I103:
                            stdProtocol = "103";
                            stdSide = "i";
                            break;
                        case DALLEVIK_PROTOCOL.I104:
                            stdProtocol = "104";
                            stdSide = "i";
                            break;
                        case DALLEVIK_PROTOCOL.DNP:
                            stdProtocol = "DNP";
                            break;
                        case DALLEVIK_PROTOCOL.MB:
                            stdProtocol = "MB";
                            break;
                    } 
                }

                // The gender-based side takes precedence over both the protocol cases and the
                // channel defaults.
                if ( chan.GenderType != DALLEVIK_CHANNEL_OR_SESSION_TYPE.UNKNOWN )
                {
                    switch (chan.GenderType)
                    {
                        case DALLEVIK_CHANNEL_OR_SESSION_TYPE.MASTER:
                            stdSide = "m";
                            break;
                        case DALLEVIK_CHANNEL_OR_SESSION_TYPE.SLAVE:
                            stdSide = "s";
                            break;
                        case DALLEVIK_CHANNEL_OR_SESSION_TYPE.MONITOR:
                            stdSide = "monm";
                            break;
                        case DALLEVIK_CHANNEL_OR_SESSION_TYPE.PEER:
                            stdSide = "p";
                            break;
                    }
                }


                // Example: protocol I104 with gender SLAVE gives "s104".
                newname = stdSide + stdProtocol + strType;
                // The counter starts at 2, so the bare name counts as the first instance and the
                // first duplicate becomes "_2".
                iRetries = 2;   // retries

                // ensure unique name
                while (DALLEVIKApplicationBuilder.getAppl().FindChannel(newname) != null)
                {
                    // Each candidate is rebuilt from the base parts rather than appended. If
                    // "s104" and "s104_2" both exist, the loop yields "s104_3".
                    newname = String.Format("{0}{1}{2}_{3}", stdSide, stdProtocol, strType, iRetries++);
                }

            }
            else if (chan.Type == WINIO_TYPE.WIN232)
            {
                // Unlike the other branches, this name is not checked against existing channels.
                newname = chan.Win232comPortName;
            }
            else if (chan.Type == WINIO_TYPE.MBP)
            {
                // ensure unique name
                int iRetries = 2;
                // This uses the same probing as above, giving "MBP", then "MBP_2", "MBP_3" and so
                // on.
                newname = "MBP";
                while (DALLEVIKApplicationBuilder.getAppl().FindChannel(newname) != null)
                {
                    newname = String.Format("MBP_{0}", iRetries++);
                }

            }
            else
            {
                // ensure unique name
                int iRetries = 2;
                // Any type not matched earlier falls here and is named "rdcy", "rdcy_2", and so
                // on.
                newname = "rdcy";
                while (DALLEVIKApplicationBuilder.getAppl().FindChannel(newname) != null)
                {
                    newname = String.Format("rdcy_{0}", iRetries++);
                }
                chan.Name = newname;
            }


            // generate default name 

            chan.Name = newname;
        }
    }
}
