// The simulator port (SimulatorPort.LoadSimulators) creates the simulator named here.
[assembly: Garlario.At.Communication.PortDriverAttribute("SunriseMiniSim", "Garlario", "SIM", "Simulator",
    "Garlario.At.Communication.Port.SIM.SunriseMini.SunriseMiniSim")]
