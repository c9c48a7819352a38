/*
 * Writes Modbus slave initialisation and parameter settings into the host parameter set of a
 * CODESYS device object and, on one path, into generated project code. Configure picks the path.
 * For IndirectComplexAccess connections it first writes connection-level init parameters. It then
 * packs each slot's init infos into WORD struct entries and emits a struct type, global variable
 * initial values, one parameter channel per slot mapped to that struct, and a POU that raises a
 * shared trigger flag. Otherwise it replaces the slave init parameter range with one init
 * parameter per slot. Every parameter-set change goes through UpdateParameterSet, which fetches
 * the device for modification, edits connector 0's host parameters and commits.
 */
namespace TelriRa.CoDeSysPlugin.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using _3S.CoDeSys.Core.Objects;
	using _3S.CoDeSys.DeviceObject;
	using _3S.CoDeSys.VarDeclObject;
	using TelriRa.CoDeSysPlugin.CodesysObjects;
	using TelriRa.CoDeSysPlugin.Contract;
	using TelriRa.CoDeSysPlugin.Contract.Connection;
	using TelriRa.CoDeSysPlugin.Services.Channels;
	using System.ComponentModel.Composition;
	using System.Text;
	using TelriRa.CoDeSysPlugin.Services.Objects;
	using TelriRa.CoDeSysPlugin.Services.Tasks;
	using TelriRa.CoDeSysPlugin.Variables;
	using TelriRa.CoDeSysPlugin.Variables.Private;
	using Portal.Api.Contract;

	/// <summary>
	/// Exported through MEF; the [ImportMany] constructor argument collects every exported channel
	/// configuration service.
	/// </summary>
	[Export(typeof(ICodesysParameterConfigurationService))]
	public class CodesysParameterConfigurationService : ICodesysParameterConfigurationService
	{
		/// <summary>
		/// Used as the list separator for initial-value lists, struct entry comments and slot
		/// comments, not only for comments.
		/// </summary>
		private const string CommentSeparator = ", ";
		/// <summary>
		/// Modbus function code 16 (Write Multiple Registers), used as the access type of every
		/// channel and init parameter written here.
		/// </summary>
		private const int WriteMultipleFunctionCode = 16;
		private const string AccessRight = "ReadWrite";
		/// <summary>
		/// Suffix matching the channel names built in CreateChannelMapping, so ClearConfigurations
		/// can find those channels again.
		/// </summary>
		private const string ParameterChannel = "Parameter Channel";
		private readonly ICodesysObjectManager m_CodesysObjectManager;
		private readonly IDutObjectGenerator m_DutObjectGenerator;
		private readonly IGlobalVariableService m_GlobalVariableService;
		private readonly IVarDeclarationProvider m_DeclarationProvider;
		private readonly IIoMappingService m_MappingService;
		private readonly IObjectCreator m_ObjectCreator;
		private readonly ITaskService m_TaskService;
		/// <summary>
		/// The first service whose Supports accepts the connection's runtime type is used.
		/// </summary>
		private readonly IChannelConfigurationService[] m_ChannelConfigurationServices;
		private readonly ILogService m_LogService;

		[ImportingConstructor]
		public CodesysParameterConfigurationService(ICodesysObjectManager objectManager, IDutObjectGenerator dutObjectGenerator,
			IGlobalVariableService globalVariableService, IVarDeclarationProvider provider, IIoMappingService mappingService,
			IObjectCreator objectCreator, ITaskService taskService, [ImportMany] IChannelConfigurationService[] channelConfigurationServices,
			ILogService logService)
		{
			this.m_CodesysObjectManager = objectManager;
			this.m_DutObjectGenerator = dutObjectGenerator;
			this.m_GlobalVariableService = globalVariableService;
			this.m_DeclarationProvider = provider;
			this.m_MappingService = mappingService;
			this.m_ObjectCreator = objectCreator;
			this.m_TaskService = taskService;
			this.m_ChannelConfigurationServices = channelConfigurationServices;
			this.m_LogService = logService;
		}

		public void Configure(Guid modbusSlaveGuid, ModbusMasterConnectionDto connection)
		{
			// Parameter-struct channels are built only in this mode; every other mode takes the
			// single-word slave init path.
			if (connection.ParameterSupport == ParameterSupport.IndirectComplexAccess)
			{
				this.m_LogService.LogUser($"Configuring Crevis more than two bytes parameter channels.", Contract.LogLevel.Info);
				// Master init settings run first, so connection-level init parameters are written
				// before the per-slot channels are added.
				this.ConfigureModbusMasterInitSettings(modbusSlaveGuid, connection);
				this.ConfigureModbusSlaveParametersSettings(modbusSlaveGuid, connection);
			}
			else
			{
				this.ConfigureModbusSlaveInitSettings(modbusSlaveGuid, connection);
			}
		}

		public void ClearConfigurations(Guid modbusSlaveGuid)
		{
			// Removal happens inside the lambda, so the device is committed once after all
			// matching channels are gone.
			this.UpdateParameterSet(modbusSlaveGuid, set =>
			{
				// ToList copies the matches before any removal, so RemoveParameter does not change
				// the sequence being enumerated.
				foreach (IParameter parameter in set.Cast<IParameter>()
					.Where(x => x.ChannelType == ChannelType.None && !string.IsNullOrEmpty(x.VisibleName) && x.VisibleName.EndsWith(ParameterChannel))
					.ToList())
				{
					// A parameter is removed only when it has more than five sub-elements,
					// sub-element 5 holds "6" and sub-element 0 holds the write-multiple function
					// code.
					if (parameter.SubElements.Count > 5)
					{
						if (parameter.SubElements[5].Value == 6.ToString())
						{
							if (parameter.SubElements[0].Value == WriteMultipleFunctionCode.ToString())
							{
								set.RemoveParameter(parameter.Id);
							}
						}
					}
				}
			});
		}

		private IChannelConfigurationService GetChannelConfigurationService(ModbusMasterConnectionDto connection)
		{
			// First throws InvalidOperationException when no imported service supports the
			// connection's type.
			return this.m_ChannelConfigurationServices.First(x => x.Supports(connection.GetType()));
		}

		private void ConfigureModbusSlaveParametersSettings(Guid modbusSlaveGuid, ModbusMasterConnectionDto connection)
		{
			// Becomes true as soon as one slot yields struct entries; if none does, no global
			// variable, channel or POU is written.
			bool modbusSlaveInitInfosExists = false;
			List<string> slotGvlInitialValues = new List<string>();
			Dictionary<Slot, List<SlotStructEntry>> slotStructEntries = new Dictionary<Slot, List<SlotStructEntry>>();
			foreach (Slot slot in connection.Slots)
			{
				// Each slot's init infos collapse into WORD entries keyed by word index, with
				// their packed values.
				Dictionary<SlotStructEntry, ulong> parametersStruct = BuildParametersStruct(slot.ModbusSlaveInitInfos);
				if (parametersStruct.Any())
				{
					modbusSlaveInitInfosExists = true;

					this.AddStructCode(slot, parametersStruct.Keys.ToList());
					slotGvlInitialValues.Add(CollectInitGvlValues(slot.Name, parametersStruct));
					slotStructEntries.Add(slot, parametersStruct.Keys.ToList());
				}
			}

			if (!modbusSlaveInitInfosExists )
			{
				return;
			}

			// Initial values and struct entries are passed only for slots that produced entries,
			// and in slot order.
			this.UpdateGlobalVariableInitialValues(connection, slotGvlInitialValues, slotStructEntries.Keys);
			this.m_GlobalVariableService.AddGlobalVariable("ParameterTriggerFlag", "BOOL");
			// Mapping targets the trigger flag, so the flag must be declared before the channels
			// are mapped.
			this.CreateChannelMapping(modbusSlaveGuid, connection, slotStructEntries);
			this.AddPlcCode();
		}

		private void ConfigureModbusMasterInitSettings(Guid modbusSlaveGuid, ModbusMasterConnectionDto connection)
		{
			this.UpdateParameterSet(modbusSlaveGuid, hostParameterSet =>
			{
				// UpdateParameterSet still commits after this early return; it just commits an
				// unchanged set.
				if (connection.ModbusSlaveInitInfos == null || !connection.ModbusSlaveInitInfos.Any())
				{
					return;
				}

				for (int i = 0; i < connection.ModbusSlaveInitInfos.Count; i++)
				{
					ModbusSlaveInitInfo item = connection.ModbusSlaveInitInfos[i];
					ModbusSlaveInitConfiguration configuration = new ModbusSlaveInitConfiguration
					{
						AccessType = WriteMultipleFunctionCode,
						Length = 1,
						AccessRight = AccessRight,
						WriteOffset = item.WriteOffset,
						DefaultValue = item.Value,
						Comment = item.Description
					};

					// Parameter ids are consecutive from SlaveInitHostParameterIndex, one per
					// connection-level init info in list order.
					int parameterIndex = CoDeSysProjectConstants.SlaveInitHostParameterIndex + i;
					this.GetChannelConfigurationService(connection).ConfigureParameterChannelInit(parameterIndex, "localTypes:CHANNEL_INIT", hostParameterSet, configuration);
				}
			});
		}

		private void UpdateGlobalVariableInitialValues(ModbusMasterConnectionDto connection, List<string> slotInitialValues, IEnumerable<Slot> slotStructEntries)
		{
			StringBuilder valueBuilder = new StringBuilder();

			// Wraps the per-slot strings in one aggregate, e.g. "(S1 := (A := 1), S2 := (B :=
			// 2))".
			EnumerateForCodesys(valueBuilder, slotInitialValues, v => v);

			IVarDeclaration ioGlobalVariable =
				this.m_DeclarationProvider.ProvideIOGlobalVariable(connection.Name);
			Variable variable = new Variable
			{
				Name = ioGlobalVariable.Name,
				Type = ioGlobalVariable.Type,
				InitialValue = valueBuilder.ToString(),
				Comment = GetGlobalVariableComment(slotStructEntries)
			};

			this.m_GlobalVariableService.UpdateGlobalVariable(CoDeSysProjectConstants.IOVariablesGvlName, variable, true);
		}

		private void CreateChannelMapping(Guid modbusSlaveGuid, ModbusMasterConnectionDto connection, Dictionary<Slot, List<SlotStructEntry>> slotStructEntries)
		{
			IChannelConfigurationService channelConfigurationService = this.GetChannelConfigurationService(connection);
			this.UpdateParameterSet(modbusSlaveGuid, hostParameterSet =>
			{
				// Parameter channels are numbered after the channels already defined by the
				// connection's struct definition.
				int channelIndex = connection.StructDefinition.Channels.Count;
				for (int i = 0; i < connection.Slots.Count; i++)
				{
					Slot slot = connection.Slots[i];

					// Slots without struct entries get no channel and do not consume a channel
					// index.
					if (!slotStructEntries.ContainsKey(slot))
					{
						continue;
					}

					List<SlotStructEntry> structEntriesToMap = slotStructEntries[slot];

					if (!structEntriesToMap.Any())
					{
						continue;
					}

					ChannelConfiguration channelConfiguration = new ChannelConfiguration
					{
						Name = slot.Name + "(" + slot.StructName + ") Parameter Channel",
						AccessType = WriteMultipleFunctionCode,
						AccessRight = AccessRight,
						Trigger = Contract.Connection.Trigger.OnChange,
						WriteLength = slot.ValidParameterLength / 2,
						WriteOffset = GetWriteOffsetValue(i),
						Comment = slot.Name + "(" + slot.StructName + ") Parameters"
					};

					this.m_LogService.LogUser($"Adding channel configuration for {slot.Name}.", Contract.LogLevel.Info);
					channelConfigurationService.ConfigureParameterChannel(hostParameterSet, channelConfiguration, channelIndex);

					this.MapParametersToChannel(channelConfiguration,
						channelIndex,
						connection,
						hostParameterSet,
						slot.Name,
						structEntriesToMap);

					// The index is advanced only after a channel is configured, so parameter
					// channels stay contiguous.
					channelIndex++;
				}
			});
		}

		private void MapParametersToChannel(ChannelConfiguration channelConfiguration, int channelIndex, ModbusMasterConnectionDto connection,
			IParameterSet hostParameterSet, string slotName, IEnumerable<SlotStructEntry> structEntriesToMap)
		{
			IChannelConfigurationService channelConfigurationService = this.GetChannelConfigurationService(connection);
			// The output parameter id is derived by the channel service from the same channel
			// index and write offset used to configure the channel.
			long parameterId = channelConfigurationService.CalculateOutputParameterId(channelIndex, channelConfiguration.WriteOffset);
			IParameter parameter1 = hostParameterSet.GetParameter(parameterId);
			var outputIoMappingPath = "Application." + CoDeSysProjectConstants.GetNameWithoutPrefix(connection.Name) + "." + slotName + ".";
			// A missing output or trigger parameter is skipped silently rather than reported.
			if (parameter1 != null)
			{
				this.m_LogService.LogUser($"Mapping parameters for {slotName}.", Contract.LogLevel.Info);
				IDataElement[] outputElements = parameter1.SubElements.OfType<IDataElement>().ToArray();
				// Maps the output parameter's data elements onto the slot's struct variable, e.g.
				// "Application.<connection>.<slot>.", starting at element 0.
				this.m_MappingService.ConfigureIoMapping(outputIoMappingPath, outputElements, structEntriesToMap, 0);
			}

			long triggerId = channelConfigurationService.CalculateTriggerParameterId(channelIndex);
			IParameter triggerParameter = hostParameterSet.GetParameter(triggerId);

			if (triggerParameter != null)
			{
				this.m_LogService.LogUser($"Adding trigger variable mapping for {slotName}.", Contract.LogLevel.Info);
				triggerParameter.UserComment = "Trigger Variable";
				// All parameter channels share the same global trigger flag.
				triggerParameter.IoMapping.VariableMappings.AddMapping("Application.ParameterTriggerFlag", false);
			}
		}

		private void AddPlcCode()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// BOOL variables start FALSE, so the first cycle of the main task sets the flag, and
			// this code only ever sets it to TRUE.
			stringBuilder.AppendLine("IF ParameterTriggerFlag = FALSE THEN");
			stringBuilder.AppendLine("\tParameterTriggerFlag := TRUE;");
			stringBuilder.AppendLine("END_IF");
			this.m_ObjectCreator.CreateOrUpdateStructuredPou(CoDeSysProjectConstants.IOParameterConfigName, stringBuilder.ToString(), true);
			this.m_TaskService.AddPouToMainTask(CoDeSysProjectConstants.IOParameterConfigName);
		}

		private static string CollectInitGvlValues(string slotName, Dictionary<SlotStructEntry, ulong> parametersStruct)
		{
			StringBuilder valueBuilder = new StringBuilder();
			// Produces e.g. "Slot1 := (Mode_Rate := 513, Baud := 3)".
			valueBuilder.Append(slotName + " := ");
			EnumerateForCodesys(valueBuilder, parametersStruct, pair => $"{pair.Key.Name} := {pair.Value}");
			return valueBuilder.ToString();
		}

		/// <summary>
		/// Appends "(", each mapped item followed by ", ", drops the trailing separator and closes
		/// with ")"; ("a", "b") gives "(a, b)".
		/// </summary>
		private static void EnumerateForCodesys<T>(StringBuilder builder, IEnumerable<T> values, Func<T, string> getValue)
		{
			builder.Append("(");

			foreach (T item in values)
			{
				builder.Append(getValue(item));
				builder.Append(CommentSeparator);
			}
			if (builder.Length > 2)
			{
				builder.Remove(builder.Length - CommentSeparator.Length, CommentSeparator.Length);
			}

			builder.Append(")");
		}

		private void AddStructCode(Slot slot, List<SlotStructEntry> parametersStruct)
		{
			this.m_DutObjectGenerator.AddDutContent(slot.StructName, parametersStruct);
		}

		private static Dictionary<SlotStructEntry, ulong> BuildParametersStruct(List<ModbusSlaveInitInfo> slotModbusSlaveInitInfos)
		{
			Dictionary<SlotStructEntry, ulong> result = new Dictionary<SlotStructEntry, ulong>();
			// WriteOffset / 2 turns byte offsets into word indexes, so offsets 0 and 1 share word
			// 0 and offsets 2 and 3 share word 1; GroupBy keeps first-seen order.
			List<List<ModbusSlaveInitInfo>> oneWordGroups = slotModbusSlaveInitInfos.Select((info, i) => new { Offset = info.WriteOffset, Value = info })
				.GroupBy(x => x.Offset / 2).Select(x => x.Select(v => v.Value).ToList()).ToList();
			foreach (List<ModbusSlaveInitInfo> oneWordInitInfo in oneWordGroups)
			{
				SlotStructEntry modbusSlaveInitInfo = new SlotStructEntry()
				{
					Name = string.Join("_", oneWordInitInfo.Select(x => GetValidVariableName(x.Name))).TrimEnd("_".ToCharArray()),
					Comment = string.Join(CommentSeparator, oneWordInitInfo.Select(x => x.Description)).TrimEnd(CommentSeparator.ToCharArray()),
					DataType = "WORD"
				};

				// Each group becomes one WORD entry whose value packs all of its infos.
				result.Add(modbusSlaveInitInfo, CalculateParameterValue(oneWordInitInfo.ToList()));
			}

			return result;
		}

		/// <summary>
		/// Each value is first shifted by its Bit, then by 8 for an odd write offset, and all
		/// results are ORed. Example: offset 0 value 1 and offset 1 value 2 give 1 | (2 &lt;&lt; 8)
		/// = 513. An info at offset 1 with bit 2 and value 1 gives (1 &lt;&lt; 2) &lt;&lt; 8 =
		/// 1024.
		/// </summary>
		private static ulong CalculateParameterValue(List<ModbusSlaveInitInfo> oneWordInitInfo)
		{
			ulong parameterValue = 0;
			foreach (ModbusSlaveInitInfo initInfo in oneWordInitInfo)
			{
				ulong initInfoValue = initInfo.Value;
				if (initInfo.Bit > 0)
				{
					initInfoValue = initInfo.Value << initInfo.Bit;
				};


				Math.DivRem(initInfo.WriteOffset, 2, out int remOutput);
				int bitPosition = remOutput * 8;

				ulong shiftedInitInfoValue = initInfoValue << bitPosition;
				// OR rather than addition, so overlapping bits merge instead of carrying.
				parameterValue = parameterValue | shiftedInitInfoValue;
			}
			return parameterValue;
		}

		private static string GetValidVariableName(string name)
		{
			var provider = System.CodeDom.Compiler.CodeDomProvider.CreateProvider("c#");

			// Only names that fail the C# identifier check are changed; e.g. "Baud rate" becomes
			// "Baudrate" by removing every character outside letter, digit, mark, format and
			// connector categories.
			if (!provider.IsValidIdentifier(name))
			{
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[^\p{Ll}\p{Lu}\p{Lt}\p{Lo}\p{Nd}\p{Nl}\p{Mn}\p{Mc}\p{Cf}\p{Pc}\p{Lm}]", System.Text.RegularExpressions.RegexOptions.Compiled);
				return regex.Replace(name, string.Empty);
			}

			return name;
		}

		private void ConfigureModbusSlaveInitSettings(Guid modbusSlaveGuid, ModbusMasterConnectionDto connectionDto)
		{
			this.UpdateParameterSet(modbusSlaveGuid, hostParameterSet =>
			{
				// Clears the whole slave init id range first, so rerunning Configure replaces old
				// init parameters instead of adding duplicates.
				DeleteAllSlaveInitParameters(hostParameterSet);

				// Passed by ref and advanced only for slots that produce an init value, so init
				// parameter ids stay contiguous.
				int nextAvailableSlaveInitParameterIndex = 0;
				for (int i = 0; i < connectionDto.Slots.Count; i++)
				{
					this.ConfigureModbusSlaveInitParameter(connectionDto, i, hostParameterSet, ref nextAvailableSlaveInitParameterIndex);
				}
			});
		}

		private void UpdateParameterSet(Guid modbusSlaveGuid, Action<IParameterSet> action)
		{
			IMetaObject metaObject = this.m_CodesysObjectManager.GetToModify(modbusSlaveGuid);
			if (metaObject == null)
			{
				return;
			}

			// Only the first connector's host parameter set is edited.
			IParameterSet hostParameterSet = ((IDeviceObject)metaObject.Object).Connectors[0].HostParameterSet;
			// The action runs before Commit, so all of its changes are committed together.
			action(hostParameterSet);
			this.m_CodesysObjectManager.Commit(metaObject);
		}

		private static void DeleteAllSlaveInitParameters(IParameterSet hostParameterSet)
		{
			var paramaterIdsToDelete = new List<long>();

			// Ids are collected first and removed afterwards, so the set is not changed while it
			// is enumerated.
			foreach (object item in hostParameterSet)
			{
				if (item is IParameter param)
				{
					// The range is inclusive at both ends.
					if (param.Id >= CoDeSysProjectConstants.SlaveInitHostParameterIndex && param.Id <= 7200)
					{
						paramaterIdsToDelete.Add(param.Id);
					}
				}
			}

			foreach (long id in paramaterIdsToDelete)
			{
				hostParameterSet.RemoveParameter(id);
			}
		}

		private void ConfigureModbusSlaveInitParameter(ModbusMasterConnectionDto connectionDto, int slotIndex, IParameterSet hostParameterSet, ref int nextAvailableSlaveInitParameterIndex)
		{
			ModbusSlaveInitInfo init = CalculateModbusInitParameterValue(connectionDto.Slots[slotIndex].ModbusSlaveInitInfos);
			if (init == null)
			{
				return;
			}

			// The offset comes from the slot index, so it matches the channel offset that slot
			// would get in CreateChannelMapping.
			long offset = GetWriteOffsetValue(slotIndex);

			// The post-increment uses the current index, then advances it for the next slot.
			int parameterIndex = CoDeSysProjectConstants.SlaveInitHostParameterIndex + nextAvailableSlaveInitParameterIndex++;
			ModbusSlaveInitConfiguration configuration = new ModbusSlaveInitConfiguration
			{
				AccessType = WriteMultipleFunctionCode,
				Length = 1,
				AccessRight = AccessRight,
				WriteOffset = offset,
				DefaultValue = init.Value,
				Comment = init.Name
			};
			this.GetChannelConfigurationService(connectionDto).ConfigureParameterChannelInit(parameterIndex, "localTypes:CHANNEL_INIT", hostParameterSet, configuration);
		}

		private static long GetWriteOffsetValue(int slotIndex)
		{
			// Each slot's offset is 32 past the previous one: slot 0 gives 8209, slot 3 gives 8209
			// + 96 = 8305.
			return 8209L
				 + 32 * slotIndex;
		}

		private static ModbusSlaveInitInfo CalculateModbusInitParameterValue(IReadOnlyCollection<ModbusSlaveInitInfo> slaveInitInfos)
		{
			// A slot with no init infos returns null and gets no init parameter.
			if (!slaveInitInfos.Any())
			{
				return null;
			}

			// Only offsets below 2, the first word, are packed. If no info qualifies, the result
			// is still non-null, with value 0 and an empty name.
			List<ModbusSlaveInitInfo> initInfos = slaveInitInfos.Where(x => x.WriteOffset < 2).ToList();
			ulong parameterValue = CalculateParameterValue(initInfos);

			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// Builds a name such as "1=Mode, 2=Rate" from the packed infos; TrimEnd removes the
			// trailing comma and space.
			initInfos.ForEach(info => stringBuilder.AppendFormat("{0}={1}, ", info.Value, info.Name));
			ModbusSlaveInitInfo init = new ModbusSlaveInitInfo
			{
				Name = stringBuilder.ToString().TrimEnd(' ', ','),
				Value = parameterValue
			};
			return init;
		}

		private static string GetGlobalVariableComment(IEnumerable<Slot> slots)
		{
			return string.Join(Environment.NewLine, slots.Select(slot =>
			{
				// Lists every init info of the slot, not the packed words, e.g. "Slot1: Mode = 1,
				// Rate = 2"; slots are joined one per line and outer line breaks are trimmed.
				string slotComment = string.Join(CommentSeparator, slot.ModbusSlaveInitInfos.Select(m => m.Name + " = " + m.Value));
				return slot.Name + ": " + slotComment.TrimEnd(CommentSeparator.ToCharArray());
			})).Trim(Environment.NewLine.ToCharArray());
		}
	}
}
