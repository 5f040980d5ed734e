// Example of the driver library: opens the port named on the command line, prints the pump's
// type and firmware, sets the constant-flow step given as the second argument and reads the
// actual data back.
//
// Usage: DriverExample <port> <step 0..14>
using System;
using Jaldenix.Filter.Driver;

FilterController.CreateInstance();
FilterController controller = FilterController.Instance;
controller.InitializeFilterDriver(args[0]);

Console.WriteLine("Device type: {0}", controller.GetFilterDeviceType());
Console.WriteLine("Firmware: {0}", controller.GetFilterFirmwareVersion());

bool set = controller.SetConstantFlow(int.Parse(args[1]));
var data = controller.GetFilterData();
Console.WriteLine("Set step {0}: {1}", args[1], set ? "ok" : "failed");
Console.WriteLine("Step: {0}, mode: {1}", data.SollStep, controller.GetOperationalMode(data.PumpeMode));

controller.UninitializeCurrentPort();
