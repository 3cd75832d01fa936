/*
 * Runs a background thread that owns a serial link to a thermal imager. The thread finds and opens
 * the port and sends STARTCMD once the device has reported READYCMD. It sends queued commands and
 * splits the incoming bytes into 8-character ASCII markers, each ended by CRLF. Bytes between a
 * frame-start marker and FRAMEEND are copied out and passed, with the matching compression method,
 * to the constructor's callback. Text between CMDAUXIL and CMDAXEND goes to the OnInternalCommand
 * handler. IsReady and IsStart are set by the reader thread; they raise OnConnect and OnDisconnect
 * and decide whether SendCommand accepts anything.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;

namespace USBSerialThermal
{
	public class TThermalImagerSerialView : IDisposable
	{
		public const int DefaultBaudRate = 2000000;
		protected const String Command_Ready = "READYCMD";
		protected const String Command_Error = "ERROR";
		protected const String Command_Start = "STARTCMD";
		protected const String Command_Stop = "STOP_CMD";
		protected const String Command_Frame_Raw = "FRAMERAW";
		public const String Command_Frame_Compressed_CLR_LL = "FRAMECLL";
		protected const String Command_Frame_Compressed_Rev1 = "FRAMECR1";
		protected const String Command_Frame_Compressed_Quadratic = "FRAMECQ4";
		protected const String Command_Frame_Compressed_Rev7 = "FRAMECR7";
		protected const String Command_Frame_Compressed_TileU1 = "FRAMECU1";
		protected const String Command_Frame_Compressed_TileU2 = "FRAMECU2";
		protected const String Command_Frame_End = "FRAMEEND";
		protected const String Command_Message_Begin = "MESSGCMD";
		protected const String Command_Message_End = "MESSGEND";
		protected const String Command_CmdIntrn_Begin = "CMDAUXIL";
		protected const String Command_CmdIntrn_End = "CMDAXEND";
		protected const String Command_CmdTemp_Begin = "MINMAX_Y";
		protected const String Command_CmdTemp_End = "MINMAX_N";
		protected const String Command_CheckStatus = "CKSTATUS";

		/// <summary>
		/// Every marker the parser matches is exactly this many bytes, read from just before a
		/// CRLF; the 5-byte ERROR is matched by prefix instead.
		/// </summary>
		public const int CommandLength = 8;

		private ISerialPort Serial;

		/// <summary>
		/// These events are raised on the reader thread, not the caller's thread.
		/// </summary>
		public event Action OnConnect;
		public event Action OnDisconnect;
		public event Action OnSerial;
		public bool IsReady { get; private set; }
		public bool IsStart { get; private set; }

		/// <summary>
		/// Filled by SendCommand from any thread and emptied by the reader thread, one command per
		/// loop pass, and only while IsStart is true.
		/// </summary>
		private ConcurrentQueue<String> CommandsQueueToSend = new ConcurrentQueue<string>();
		/// <summary>
		/// Only stops the reader from sending STARTCMD; it does not stop a device that is already
		/// streaming.
		/// </summary>
		private bool IsAllowStart = true;

		private System.Threading.Thread Thread_SerialRead;
		/// <summary>
		/// Called synchronously on the reader thread, so a slow handler delays reading the port.
		/// </summary>
		Action<Byte[]/* Frame */, EThermalCompressionMethod/* compression */> FrameProcessAction;

		/// <summary>
		/// Holds only one handler: add replaces the current one, and remove clears it whatever
		/// delegate is passed.
		/// </summary>
		public event Action<String> OnInternalCommand {
			add { InternalCommandProcessAction = value; }
			remove { InternalCommandProcessAction = null; }
		} 
		Action<String> InternalCommandProcessAction = null;

		private bool repeatConnect = false;

		/// <summary>
		/// The reader thread starts here, so the port search begins as soon as the object is
		/// constructed.
		/// </summary>
		public TThermalImagerSerialView(ISerialPort serial, Action<Byte[], EThermalCompressionMethod> OnFrameProcessAction = null)
		{
			FrameProcessAction = OnFrameProcessAction;

			Serial = serial;
			Serial.ReadBufferSize = 128000;
			Serial.NewLine = "\r\n";

			//отдельный поток для обработки только чтения
			Thread_SerialRead = new Thread(SerialReadUpdate);
			Thread_SerialRead.Name = "Thread_SerialRead";
			Thread_SerialRead.IsBackground = true;
			Thread_SerialRead.Start();
		}

		/// <summary>
		/// Has no effect right away; the reader sends STARTCMD on a later pass, once the device is
		/// ready.
		/// </summary>
		public void Start() {
			IsAllowStart = true;
		}

		public void Stop()
		{
			IsAllowStart = false;

			if (IsStart)
				SendCommand(Command_Stop);
		}

		/// <summary>
		/// Returns false and drops the command unless streaming has started; WriteLine appends the
		/// "\r\n" set in the constructor.
		/// </summary>
		public bool SendCommand(String command) {
			if (!IsStart)
				return false;

			CommandsQueueToSend.Enqueue(command);
			return true;
		} 
		
		protected void SerialReadUpdate()
		{
			EThermalCompressionMethod CompressionProtocol = EThermalCompressionMethod.None;

			byte CarriageReturn = 13;
			byte LineFeed = 10;
			int CommandStartPosition = -1;
			int EndLinePosition = -1;
			Byte[] Frame;

			// Each Read fills at most 4096 bytes, and these are appended to RawBuffer.
			byte[] readChunk = new byte[4096]; //основной буфер

			// Holds unparsed bytes; RawPosition is the count of valid bytes counted from index 0.
			Byte[] RawBuffer = new byte[1000000];
			Int32 RawPosition = 0;

			// Zero timestamps make the first 500 ms and 5000 ms checks pass at once.
			DateTime StartSendTime = DateTime.FromBinary(0);
			DateTime ReadySetTime = DateTime.FromBinary(0);

			// Moves the bytes from EndPosition onward to the front. With RawPosition 1000 and
			// EndPosition 300, 700 bytes remain. Any pending frame or text start is dropped, and
			// the next scan starts at index 1.
			void PartialClearBuffer(Int32 EndPosition)
			{
				Array.Copy(RawBuffer, EndPosition, RawBuffer, 0, RawBuffer.Length - EndPosition);
				RawPosition = RawPosition - EndPosition;

				if (RawPosition < 0)
					RawPosition = 0;
				CommandStartPosition = -1;
				EndLinePosition = 0;
				
			}

			// Used after an I/O error so that no bytes from the old connection are parsed after
			// reconnecting.
			void ClearToStartup()
			{
				Array.Clear(RawBuffer, 0, RawBuffer.Length);
				RawPosition = 0;
				StartSendTime = System.DateTime.FromBinary(0);
				ReadySetTime = System.DateTime.FromBinary(0);
				CommandStartPosition = -1;
			}

			Byte[] command = new Byte[CommandLength];

			try {
			// Jumping here restarts the read loop; it is used whenever the buffer holds no further
			// complete marker and more bytes must be read.
			Reopen:;
				while (true) {
					try {
						// A closed port counts as a disconnect; search and open are retried every
						// 2 s until they succeed.
						if (!Serial.IsOpen) {
							if (IsStart) {
								IsStart = false;
								IsReady = false;
								if (OnDisconnect != null)
									OnDisconnect();
							}

							if (!Serial.IsFoundDevice) {
								Serial.Search();
								if (!Serial.IsFoundDevice) {
									Thread.Sleep(2000);
									continue;
								}
							}
							if (!Serial.Open()) {
								Thread.Sleep(2000);
								continue;
							}
						}

						// STARTCMD is sent only more than 500 ms after READYCMD and at most once
						// every 5 s; StartSendTime is taken after the 2 s pause.
						if (IsReady && !IsStart && IsAllowStart) {
							if ((DateTime.Now - ReadySetTime).TotalMilliseconds > 500)
								if ((DateTime.Now - StartSendTime).TotalMilliseconds > 5000) {
									Serial.WriteLine(Command_Start);
									Thread.Sleep(2000);
									StartSendTime = DateTime.Now;
									System.Console.WriteLine(">STARTCMD");
									if (OnSerial != null)
										OnSerial();
								}
						}

						String s;
						// запись в устройство
						if (IsStart && CommandsQueueToSend.TryDequeue(out s)) {
							Serial.WriteLine(s);
						}

						Array.Clear(readChunk, 0, readChunk.Length);
						int ReadCount = 0;
						
						try {
							ReadCount = Serial.Read(readChunk);
						}
						catch (TimeoutException) {
							continue;
						}
						
						if (ReadCount <= 0) {
							System.Threading.Thread.Sleep(1);
							continue;
						}

						// On overflow, all unparsed bytes are dropped and the new chunk is stored
						// at index 0. For example, RawPosition 999000 plus 4096 bytes read reaches
						// the 1000000 limit.
						if (RawPosition + ReadCount >= RawBuffer.Length) {
							RawBuffer = new byte[RawBuffer.Length];
							RawPosition = 0;
							CommandStartPosition = -1;
							CompressionProtocol = EThermalCompressionMethod.None;
						}

						Array.Copy(readChunk, 0, RawBuffer, RawPosition, ReadCount);
						RawPosition += ReadCount;
						EndLinePosition = -1;

						{
							//Минимальное смещение по буферу - ищем не раньше - короче длины служебной команды, 
							//чтобы не уличить во внутренних служебных командах, 
							//плюс новая строка плюс упреждение короче максимальной строки сообщения
							//длинная команда в минимальном сообщении
							//Старт кадра обнаруживается сравнением полей, включающее "конец строки"
							while (true) {
								// The scan steps back 12 bytes into the old data, so a marker
								// split across two reads is still found. It never starts before a
								// pending payload or the previous line end, and never before index
								// 1, so i-1 is a valid index. With RawPosition 5000, ReadCount
								// 4096 and nothing pending, the scan starts at max(892, 1) = 892.
								var startsearch = Math.Max(RawPosition - ReadCount - 12, Math.Max(Math.Max(CommandStartPosition, EndLinePosition + 1), 1));
								int lineEnd = -1;
								// Stops at RawPosition-2 so that i+1 stays within the valid data.
								for (int i = startsearch; i < RawPosition - 1; i++) {
									if (RawBuffer[i] == CarriageReturn && RawBuffer[i + 1] == LineFeed) {
										//проверка что стоит цифра или буква для входа. Это исключает новые строки только из символов \n\r
										if (RawBuffer[i - 1] > '0' && RawBuffer[i - 1] < 'z') {
											lineEnd = i;
											break;
										}
									}
								}

								// No marker line is complete yet, so more bytes are read.
								if (lineEnd < 0)
									goto Reopen;

								EndLinePosition = lineEnd;
								// Fewer than 8 bytes before the CR cannot hold a marker.
								if (EndLinePosition < CommandLength)
									goto Reopen;

								Array.Copy(RawBuffer, EndLinePosition - CommandLength, command, 0, CommandLength);
								String receivedCommand = System.Text.Encoding.ASCII.GetString(command);

								// Each frame-start marker records where its payload begins, just
								// after the CRLF, and which compression method applies. A CR at
								// index 108 gives a payload start of 110.
								if (receivedCommand == Command_Frame_Raw) {
									CommandStartPosition = (EndLinePosition + 2);
									CompressionProtocol = EThermalCompressionMethod.None;
								} else if (receivedCommand == Command_Frame_Compressed_CLR_LL) {
									CommandStartPosition = (EndLinePosition + 2);
									CompressionProtocol = EThermalCompressionMethod.CLR_LL;
								} else if (receivedCommand == Command_Frame_Compressed_Rev1) {
									CommandStartPosition = (EndLinePosition + 2);
									CompressionProtocol = EThermalCompressionMethod.LineR1;
								} else if (receivedCommand == Command_Frame_Compressed_Quadratic) {
									CommandStartPosition = (EndLinePosition + 2);
									CompressionProtocol = EThermalCompressionMethod.Quadratic;
								} else if (receivedCommand == Command_Frame_Compressed_Rev7) {
									CommandStartPosition = (EndLinePosition + 2);
									CompressionProtocol = EThermalCompressionMethod.LineR7;
								} else if (receivedCommand == Command_Frame_Compressed_TileU1) {
									CommandStartPosition = (EndLinePosition + 2);
									CompressionProtocol = EThermalCompressionMethod.TileU1;
								} else if (receivedCommand == Command_Frame_Compressed_TileU2) {
									CommandStartPosition = (EndLinePosition + 2);
									CompressionProtocol = EThermalCompressionMethod.TileU2;
								} else if (receivedCommand == Command_Frame_End) {
									while (true) {
										if (CommandStartPosition >= 0) {
											
											// The payload is a 4-byte length followed by the frame
											// bytes up to the FRAMEEND text. With the payload
											// start at 10 and the CR at 1030, the frame is
											// 1030-8-10-4 = 1008 bytes, at offsets 14 to 1021.
											var RawLength = (EndLinePosition - Command_Frame_End.Length - CommandStartPosition - 4);
											if (RawLength <= 0)
												goto Reopen;
											// The length prefix is read in the machine's byte
											// order and only range-checked (1 to 98304); the
											// copied size comes from the marker positions.
											int Length = BitConverter.ToInt32(RawBuffer, CommandStartPosition);
											if (Length <= 0 || Length > 98304) {
												Console.WriteLine("Wrong image length.");
												PartialClearBuffer(EndLinePosition + 2);
												goto Reopen;
											}

											// A valid frame also counts as a connection, even when
											// no STARTCMD echo was seen.
											if (!IsStart) {
												IsStart = true;
												if (OnConnect != null)
													OnConnect();
											}

											Frame = new Byte[RawLength];
											Array.Copy(RawBuffer, CommandStartPosition + 4, Frame, 0, RawLength);

											if (FrameProcessAction != null)
												FrameProcessAction(Frame, CompressionProtocol);
											
											// Removes the frame and its FRAMEEND line, so the next
											// scan begins with the bytes that follow.
											PartialClearBuffer(EndLinePosition + 2);

											break;
										} else {

											// Runs when FRAMEEND arrives with no recorded start.
											// It rebuilds the start marker from the last
											// compression method and searches backward for the
											// marker's last three characters followed by CRLF.
											byte[] array;
											switch (CompressionProtocol) {
											case EThermalCompressionMethod.None:
												array = System.Text.Encoding.ASCII.GetBytes(Command_Frame_Raw);
												break;
											case EThermalCompressionMethod.LineR1:
												array = System.Text.Encoding.ASCII.GetBytes(Command_Frame_Compressed_Rev1);
												break;
											case EThermalCompressionMethod.Quadratic:
												array = System.Text.Encoding.ASCII.GetBytes(Command_Frame_Compressed_Quadratic);
												break;
											case EThermalCompressionMethod.LineR7:
												array = System.Text.Encoding.ASCII.GetBytes(Command_Frame_Compressed_Rev7);
												break;
											case EThermalCompressionMethod.TileU1:
												array = System.Text.Encoding.ASCII.GetBytes(Command_Frame_Compressed_TileU1);
												break;
											case EThermalCompressionMethod.TileU2:
												array = System.Text.Encoding.ASCII.GetBytes(Command_Frame_Compressed_TileU2);
												break;
											case EThermalCompressionMethod.CLR_LL:
												array = System.Text.Encoding.ASCII.GetBytes(Command_Frame_Compressed_CLR_LL);
												break;
											default:
												array = new byte[0];
												break;
											}

											for (int i = RawPosition; i > array.Length; i--) {
												if (RawBuffer[i] == CarriageReturn && RawBuffer[i + 1] == LineFeed &&
												RawBuffer[i - 1] == array[array.Length - 1] &&
												RawBuffer[i - 2] == array[array.Length - 2] &&
												RawBuffer[i - 3] == array[array.Length - 3]) {
													CommandStartPosition = i + 2;
													Console.WriteLine("Последовательность восстановлена");
													break;
												}
											}

											// After a recovery the FRAMEEND handling repeats with
											// the new start; if nothing was found, parsing waits
											// for more data.
											if (CommandStartPosition >= 0)
												continue;
											
											//ошибочный кадр
											Console.WriteLine("skipped end of frame");
											goto Reopen;
										}
									}
								} else if (receivedCommand == Command_Ready) {
									// READYCMD means the device is idle. The time is stored for
									// the 500 ms delay, and a device that was streaming is
									// reported as disconnected, so the start handshake runs again.
									if (!IsReady) {
										IsReady = true;
										ReadySetTime = DateTime.Now;
									}
									if (IsStart) {
										IsStart = false;
										if (OnDisconnect != null)
											OnDisconnect();
									}
									PartialClearBuffer(EndLinePosition + 2);

									continue;
								} else if (receivedCommand == Command_Start) {
									// The device echoing STARTCMD confirms that streaming has
									// begun; the logged time is measured from StartSendTime.
									if (!IsStart) {
										IsStart = true;
										if (OnConnect != null)
											OnConnect();
										var waitms = (DateTime.Now - StartSendTime).TotalMilliseconds;
										Console.WriteLine($@"Start time={waitms}ms.");
									}
									PartialClearBuffer(EndLinePosition + 2);

									continue;
								} else if (receivedCommand == Command_Stop) {
									PartialClearBuffer(EndLinePosition + 2);
									continue;
								} else if (receivedCommand == Command_CmdIntrn_Begin) {
									// Internal command text begins after this line's CRLF.
									CommandStartPosition = (EndLinePosition + 2);
								} else if (receivedCommand == Command_CmdIntrn_End) {
									// CMDAUXIL must have been seen first.
									if (CommandStartPosition > 0) {
										// Text from 1 to 249 bytes is passed on. A start of 50 and
										// a CR at 70 give 70-8-50 = 12 characters.
										int RawLength = (EndLinePosition - Command_CmdIntrn_End.Length - CommandStartPosition);
										if (RawLength > 0 && RawLength < 250) {
											Byte[] buffer = new Byte[RawLength];
											Array.Copy(RawBuffer, CommandStartPosition, buffer, 0, RawLength);

											String internalCommand = System.Text.Encoding.ASCII.GetString(buffer);

											if (InternalCommandProcessAction != null)
												InternalCommandProcessAction(internalCommand);

										}
									}
									PartialClearBuffer(EndLinePosition + 2);
								} else if (receivedCommand == Command_Message_Begin) {
									CommandStartPosition = (EndLinePosition + 2);
								} else if (receivedCommand == Command_Message_End) {
									if (CommandStartPosition > 0) {
										int RawLength = (EndLinePosition - Command_Message_End.Length - CommandStartPosition);
										if (RawLength > 0) {
											Byte[] buffer = new Byte[RawLength];
											Array.Copy(RawBuffer, CommandStartPosition, buffer, 0, RawLength);
											System.Text.Encoding.ASCII.GetString(buffer);
										}
									}
									PartialClearBuffer(EndLinePosition + 2);
								} else if (receivedCommand.StartsWith(Command_Error)) {
									break;
								}
							}
							
							PartialClearBuffer(EndLinePosition + 2);
						}

						CHECKLEGIT:;

					} catch (System.IO.IOException) {
                        // An I/O error closes the port and resets all state; the next pass then
                        // searches for the device and reopens it.
                        Serial.Close();
						IsReady = false;
						IsStart = false;
						if (OnDisconnect != null)
							OnDisconnect();
						ClearToStartup();
                    } catch(Exception){
                    }
				} // /while
			} catch (Exception e) {
                // Reached only by an exception from outside the inner try, and it ends the reader
                // thread.
                Console.WriteLine(@"Exception in SerialReadUpdate(2): " + e.Message);
			}
		}

		/// <summary>
		/// Acts only while the port is open. STOP_CMD is written directly, because the queue is
		/// drained only by the reader thread. Exceptions from Abort or Dispose are swallowed so
		/// that the rest of the shutdown still runs.
		/// </summary>
		public void Dispose()
		{
			if (Serial != null && Serial.IsOpen) {
				if (IsStart) {
					Console.WriteLine(@"D: Serial.WriteLine(Command_Stop);");
					Serial.WriteLine(Command_Stop);
					Thread.Sleep(100);
				}

				try {
					Console.WriteLine(@"D: Thread_SerialRead.Abort();");
					Thread_SerialRead.Abort();
					Thread.Sleep(100);
				} catch (Exception) { }

				try {
					Console.WriteLine(@"D: Serial.Dispose();");
					Serial.Dispose();
				} catch (Exception) { }
			}
		}
	}
}
