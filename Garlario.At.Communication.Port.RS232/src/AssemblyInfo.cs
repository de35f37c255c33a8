// The port loader of CommServer takes the entry class of this plug-in from its one PortDriverAttribute.
[assembly: Garlario.At.Communication.PortDriverAttribute("RS232", "Garlario", "Serial", "Ping",
           "Garlario.At.Communication.Port.RS232")]
