/*
 * Checks how nested variables derive values from their parents, and how a StandardVariable writes
 * its declaration.
 */
using System;
using System.Linq;
using Portal.Api.Contract;
using Xunit;

namespace Api.Tests
{
    public class VariableTests
    {
        [Fact]
        public void NestedVariablesTakeNamesAddressesAndStationFromTheirParents()
        {
            // Axis has no Address, so its Name stands in for it in the address chain below.
            var axis = new StructVariable { Name = "Axis" };
            var position = new StandardVariable { Name = "Position", Address = "Pos" };
            axis.Variables.Add(position);
            var motor = new StructVariable { Name = "Motor", Address = "G.Motor", StationNumber = "3" };
            motor.Variables.Add(axis);
            motor.Variables.Add(new ArrayVariable { Name = "Speeds" });

            // Position's name path is Motor, Axis, Position joined by "::", while an array
            // directly under Motor is joined with ".".
            Assert.Equal("Motor::Axis::Position", position.FullName);
            Assert.Equal("Motor.Speeds", motor.Variables[1].FullName);
            // "G.Motor" + "Axis" (its name, as it has no address) + "Pos" gives
            // "G.Motor.Axis.Pos".
            Assert.Equal("G.Motor.Axis.Pos", position.FullAddress);
            // Position has no station of its own and takes Motor's "3" through Axis.
            Assert.Equal("3", position.StationNumber);
            // Only standard leaves are collected: the ArrayVariable and the struct are left out.
            Assert.Equal(new[] { position }, motor.GetAllStandardVariables());

            // The clone still builds full names through its own parents.
            var copy = (StructVariable)((ICloneable)motor).Clone();
            Assert.Equal("Motor::Axis::Position", copy.GetAllStandardVariables().Single().FullName);
        }

        [Fact]
        public void DeclarationConvertsScaledAnalogIoWithoutChangingTheVariable()
        {
            var output = new StandardVariable { Name = "Valve", Type = "INT", IOAddress = "EK.Slot_AQ1", Gain = 2 };
            var input = new StandardVariable { Name = "Level", Type = "INT", IOAddress = "EK.Slot_AI1", IoIsInput = true, Offset = 1.5 };
            var digital = new StandardVariable { Name = "Start", Type = "BOOL", IOAddress = "EK.Slot_DI1", IoIsInput = true, Gain = 2 };

            // Output Valve (AQ address): the handler is given the IO address, the declared name is
            // the variable, and Gain(2) follows.
            Assert.Equal(".HmiBuild::Types.StandardDynamicVariable.IO_CONVERSION.AnalogScale().Handler(EK.Slot_AQ1)System.Double = (INT);"
                + ".HmiBuild::Types.StandardDynamicVariable.IO_CONVERSION.Gain(2);\nValve;", output.GetVariableDeclarationString("INT"));
            // Input Level (AI, IoIsInput): the roles swap, so the handler gets the name, the IO
            // address is declared, and Offset(1.5) follows.
            Assert.Equal(".HmiBuild::Types.StandardDynamicVariable.IO_CONVERSION.AnalogScale().Handler(Level)System.Double = (INT);"
                + ".HmiBuild::Types.StandardDynamicVariable.IO_CONVERSION.Offset(1.5);\nEK.Slot_AI1;", input.GetVariableDeclarationString("INT"));
            // A digital DI point gets only a plain handler, and its Gain of 2 is ignored.
            Assert.Equal(".Handler(Start);\nEK.Slot_DI1;", digital.GetVariableDeclarationString("BOOL"));
            // Building the declaration leaves Type as it was.
            Assert.Equal("INT", output.Type);
        }
    }
}
