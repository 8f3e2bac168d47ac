/*
 * Bridges a local WebSocket server at a fixed loopback port to the simulated devices in the scene,
 * which are msystem components matched by displayname. A binary frame starting with 255 carries a
 * name length, the UTF-16 name and a payload. The payload goes to one of two byte-protocol
 * emulators chosen by internalname, or to the device's own _externalexchange, and any non-null
 * reply is sent back framed with the same name. Other frames are read as UTF-8 text. Update
 * retries the connection every five seconds while idle and, once connected, publishes the device
 * list every four seconds.
 */
using System;
using UnityEngine;
using NativeWebSocket;

public class gateway : MonoBehaviour
{
	WebSocket websocket;
	/// <summary>
	/// Copies length bytes starting at offset; Array.Copy throws when that range falls outside the
	/// array.
	/// </summary>
	byte[] subArray(byte[] array, int offset, int length) {
		byte[] result = new byte[length];
		Array.Copy(array, offset, result, 0, length);
		return result;
	}
	/// <summary>
	/// Set only by connect and the socket callbacks; Update retries only while both flags are
	/// false.
	/// </summary>
	public bool connected;
	public bool connecting;

	/// <summary>
	/// Tick count of the last device-list publish, reset after each send.
	/// </summary>
	int devicelistpublishtime;
	public void OnDestroy() {
		if (connected && websocket!=null) {
			websocket.Close();
			connected = false;
		}
	}
	/// <summary>
	/// Set at the start of each connect call, so the five-second retry wait counts from the last
	/// attempt rather than from the failure.
	/// </summary>
	int lastconnecttime;
	public void connect() {
		lastconnecttime = Environment.TickCount;
		// Each call makes a new socket with fresh handlers; the previous socket object is not
		// closed here.
		websocket = new WebSocket("ws://127.0.0.1:18080");
		websocket.OnMessage += (data) => {
			if (data.Length>2 && data[0]==255) { //命令开头
				// Frame layout: byte 0 is 255, byte 1 is the name length in characters, the name
				// follows in UTF-16 at two bytes per character, and the payload comes last. For
				// example, a namelen of 3 puts the name at bytes 2 to 7 and the payload from byte
				// 8 to the end.
				int namelen = data[1]; //对方名字长度
				if (data.Length > namelen + 3) { //至少比有效数据长度多 3字节
					string name = System.Text.Encoding.Unicode.GetString(subArray(data, 2, namelen * 2));
					msystem[] mm = FindObjectsOfType<msystem>();
					for (int i = 0; i < mm.Length; i++) {
						// The first device with this displayname handles the frame, and the loop
						// stops after it whether or not a reply is sent.
						if (mm[i].displayname == name) {
							byte[] outdata;
							// Names in this list use the first emulator, names in the next list
							// use the second, and every other device uses its own
							// _externalexchange.
							if (mm[i].internalname=="Mbot" || mm[i].internalname == "Mbottf" || mm[i].internalname == "Beetle" || mm[i].internalname == "Mantis" || mm[i].internalname == "Crazyfrog" || mm[i].internalname == "Dancing Cat" || mm[i].internalname == "Hscat" || mm[i].internalname == "Lecat" || mm[i].internalname == "Lchasing" || mm[i].internalname == "Scorpion" || mm[i].internalname == "Idesklight") {
								outdata = externalexchangeMbot(mm[i], subArray(data, 2 + namelen * 2, data.Length - (namelen * 2 + 2)));
							} else if (mm[i].internalname == "Land Raider" || mm[i].internalname == "Raptor" || mm[i].internalname == "Nervous Bird") {
								outdata= externalexchangeMakeBlock(mm[i], subArray(data, 2 + namelen * 2, data.Length - (namelen * 2 + 2)));
							} else {
								outdata = mm[i]._externalexchange(subArray(data, 2 + namelen * 2, data.Length - (namelen * 2 + 2)));
							}
							// A null reply means the payload was not understood or needs no
							// answer, so nothing is sent.
							if (outdata == null) {
								break;
							}
							// The reply reuses the request's header layout with the name
							// re-encoded, so the other side can route it by name.
							byte[] outdata2 = new byte[2+ name.Length * 2 + outdata.Length];
							outdata2[0] = 255;
							outdata2[1] = (byte)(name.Length);
							Array.Copy(System.Text.Encoding.Unicode.GetBytes(name), 0, outdata2, 2, name.Length * 2);
							Array.Copy(outdata, 0, outdata2, 2+ name.Length * 2, outdata.Length);
							websocket.Send(outdata2);
							break;
						}
					}
				}
			} else {
				string sdata = System.Text.Encoding.UTF8.GetString(data);
				// Only this exact text gets an answer; any other text frame is ignored.
				if (sdata == "whatistalsaroversion?") {
					websocket.Send(System.Text.Encoding.UTF8.GetBytes( "talsaroversionis1.037" ));
				}
			}
		};
		websocket.OnOpen += () => {
			connecting = false;
			connected = true; 
		};
		// An error clears only connecting; connected stays as the open and close callbacks set it.
		websocket.OnError += (e) => {
			connecting = false;
		};
		websocket.OnClose += (e) => {
			connecting = false;
			connected = false;
		};
		// Set before Connect so that Update does not start a second attempt while this one is
		// pending.
		connecting = true;
		websocket.Connect();
	}
	
	void Start() {
		devicelistpublishtime = Environment.TickCount;
		// A failure here is ignored, and because lastconnecttime was already set, Update retries
		// five seconds later.
		try {
			connect();
		} catch(Exception e) {

		}
	}
	void Update() {
		try {
			if (connected == false && connecting == false && Environment.TickCount - lastconnecttime > 5000) {
				try {
					connect();
				} catch(Exception e) {

				}
			}
			// Sends semicolon-separated displaynames, such as "devicelistis:A;B", or just
			// "devicelistis:" when none match. These name sets differ from the routing in connect:
			// "mbot.mbot" is listed but its frames go to _externalexchange, and one name routed to
			// the first emulator is not listed.
			if (connected && websocket!=null && Environment.TickCount - devicelistpublishtime > 4000) {
				string ss = "";
				msystem[] mm = FindObjectsOfType<msystem>();
				for (int i = 0; i < mm.Length; i++) {
					if (mm[i].internalname == "mbot.mbot") {
						if (ss.Length > 0) {
							ss = ss + ";";
						} 
						ss = ss + mm[i].displayname;

					} else if (mm[i].internalname == "Mbot" || mm[i].internalname == "Mbottf" || mm[i].internalname == "Beetle" || mm[i].internalname == "Mantis" || mm[i].internalname == "Crazyfrog" || mm[i].internalname == "Dancing Cat" || mm[i].internalname == "Hscat" || mm[i].internalname == "Lecat" || mm[i].internalname == "Lchasing" || mm[i].internalname == "Idesklight") {
						if (ss.Length > 0) {
							ss = ss + ";";
						}
						ss = ss + mm[i].displayname;
					} else if (mm[i].internalname == "Nervous Bird" || mm[i].internalname == "Raptor" || mm[i].internalname == "Land Raider") {
						if (ss.Length > 0) {
							ss = ss + ";";
						}
						ss = ss + mm[i].displayname;
					}
				}
				websocket.Send(System.Text.Encoding.UTF8.GetBytes("devicelistis:"+ss));
				devicelistpublishtime = Environment.TickCount;
			}
		} catch(Exception e) {
			// Exceptions from either step are logged, and the next Update tries again.
			Debug.Log(e.ToString());
		}
	}
	/// <summary>
	/// Bytes 0 and 1 must be 0xFF and 0x55; bytes 2 and 3 are read but unused, byte 4 selects the
	/// action, byte 5 selects the device, and arguments start at byte 6. Each step needs one byte
	/// beyond the current one, so a payload shorter than 7 bytes, or an unknown action or device,
	/// returns null and the caller sends nothing.
	/// </summary>
	byte[] externalexchangeMbot(msystem M,byte[] datain) {
		byte[] result = null;
		int dataindex = 0;
		if (dataindex + 1 < datain.Length && datain[dataindex] == 0xff) {
			dataindex++;
			if (dataindex + 1 < datain.Length && datain[dataindex] == 0x55) {
				dataindex++;
				int len = datain[dataindex]; //索引 
				if (dataindex + 1 < datain.Length) {
					dataindex++;
					int idx = datain[dataindex]; //序列号
					if (dataindex + 1 < datain.Length) {
						dataindex++;
						int action = datain[dataindex];
						if (dataindex + 1 < datain.Length) {
							dataindex++;
							int deviceid = datain[dataindex];
							if (dataindex + 1 < datain.Length) {
								dataindex++;
								// Action 1 reads a sensor and replies with 10 bytes: the 0xFF 0x55
								// header, bytes 2 and 3 as set, a float at bytes 4 to 7 in
								// BitConverter's byte order, then CR LF. Action 2 drives an
								// actuator and replies with only the header and CR LF.
								switch (action) {
									case 0x01: {
										switch (deviceid) {
											case 0x01: {
												//超声波
												subsensordistance[] ss = M.gameObject.GetComponentsInChildren<subsensordistance>();
												// If there is not exactly one distance sensor, bytes
												// 4 to 7 stay zero.
												result = new byte[2+4+2+2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												if (ss.Length == 1) {
													float d;
													// With no hit the reading is 1 before scaling; a hit
													// at 0.5 reports 0.5*400 = 200.
													if (ss[0].getshortest(out d) == false) {
														d = 1;
													}
													d = d * 400;
													
													Array.Copy(BitConverter.GetBytes(d), 0, result, 4, 4);
												}
												
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
											case 0x03: {
												//光传感器
												int port = datain[dataindex];
												subsensorlightintensity[] ss = M.gameObject.GetComponentsInChildren<subsensorlightintensity>();
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												float intensity = 0;
												if (ss.Length > 0) {
													// Intensity is scaled by 1023, so 0.5 reports 511.5.
													intensity = (float)ss[0].intensity * 1023;
													if (port == 3 || port == 4) {
														string subdevicename = port == 3 ? "Lightsensor1": "Lightsensor2";
														for(int i=0;i<ss.Length;i++) {
															misubdevice misub= ss[i].GetComponent<misubdevice>();
															// If several sensors match the name, the last one
															// wins.
															if (misub!=null && misub.subdevicename == subdevicename) {
																intensity = (float)ss[i].intensity * 1023;
															}
														}
													}

													Array.Copy(BitConverter.GetBytes(intensity), 0, result, 4, 4);
												}
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
											case 0x11: {
												//跟随传感器
												subsensorline[] ss = M.gameObject.GetComponentsInChildren<subsensorline>();
												// Starts at 3, subtracting 1 when the first sensor
												// is in contact and 2 when the second is: both in
												// contact gives 0, only the second gives 1. With
												// anything other than exactly two sensors, the value
												// stays 3.
												float disable = 0x3;
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												if (ss.Length == 2) { //两个跟随传感器
													if (ss[0].incontact.Count > 0) {
														disable = disable - 1;
													}
													if (ss[1].incontact.Count > 0) {
														disable = disable - 2;
													}
												}
												Array.Copy(BitConverter.GetBytes(disable), 0, result, 4, 4);
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
										}
									}
									break;
									case 0x02: {
										switch (deviceid) {
											case 0x0B: {
												//舵机
												int port = datain[dataindex]; //端口
												// The arguments are port, slot and angle; port and
												// slot are read but not used.
												int slot = datain[dataindex + 1];
												int angle = datain[dataindex + 2]; //角度 0-180
												subbasicrotation[] ss = M.gameObject.GetComponentsInChildren<subbasicrotation>();
												if (ss.Length == 1) {
													// An angle of 0..180 maps to a target of -90..90, so
													// 180 becomes 90; it is applied only when there is
													// exactly one rotation component.
													ss[0].targetposition = angle - 90;
													ss[0].externaldriving = true;
												}
												result = new byte[4];
												result[0] = 255;
												result[1] = 85;
												result[2] = 13;
												result[3] = 10;

											}
											break;
											case 34: { //buzzer
												// Frequency and duration are two 16-bit values
												// starting at byte 6; when the payload is shorter,
												// no reply is made.
												if (dataindex + 4 <= datain.Length) {
													sounds[] ss = M.gameObject.GetComponentsInChildren<sounds>();
													if (ss.Length == 1) {
														UInt16 freq = BitConverter.ToUInt16(datain, dataindex);
														UInt16 duration= BitConverter.ToUInt16(datain, dataindex + 2);
														ss[0].frequency = freq; //频率
														ss[0].duration = duration; //时长
														ss[0].startplay();
													}

													result = new byte[4];
													result[0] = 255;
													result[1] = 85;
													result[2] = 13;
													result[3] = 10;
												}
											}
											break;
											case 0x05: {
												//电机
												if (dataindex + 4 <= datain.Length) {
													subbasicwheel[] ss = M.gameObject.GetComponentsInChildren<subbasicwheel>();
													if (ss.Length == 2) {
														Int16 speedleft = BitConverter.ToInt16(datain, dataindex);
														Int16 speedright = BitConverter.ToInt16(datain, dataindex + 2);
														// The first wheel takes the right speed and the
														// second takes the negated left speed, so a left
														// speed of 100 sets -100; this applies only with
														// exactly two wheels.
														ss[0].gm = speedright;
														ss[0].externaldriving = true;
														ss[1].gm = -speedleft;
														ss[1].externaldriving = true;
													}

													result = new byte[4];
													result[0] = 255;
													result[1] = 85;
													result[2] = 13;
													result[3] = 10;
												}
											}
											break;
											case 0x08: {
												//rgb
												UInt32 port = datain[dataindex];
												subledrgb[] ss = M.gameObject.GetComponentsInChildren<subledrgb>();
												
												string[] ons = new string[9];
												// The port decides which subdevice names can match:
												// ports 1 and 2 map LEDs 1 to 4 to several name
												// variants, while any other port maps 1 to "right"
												// and 2 to "left".
												if (port != 1 && port != 2) {
													if (datain[8] == 0 || datain[8] == 1) {
														ons[0] = "right";
													}
													if (datain[8] == 0 || datain[8] == 2) {
														ons[1] = "left";
													}
												} else {
													if (datain[8] == 0 || datain[8] == 1) {
														ons[0] = "led1";
														ons[4] = "LedQ1";
														ons[8] = "Led1";
													}
													if (datain[8] == 0 || datain[8] == 2) {
														ons[1] = "led2";
														ons[5] = "ledQ2";
													}
													if (datain[8] == 0 || datain[8] == 3) {
														ons[2] = "led3";
														ons[6] = "LedQ3";
													}
													if (datain[8] == 0 || datain[8] == 4) {
														ons[3] = "led4";
														ons[7] = "LedQ4";
													}
												}
												for (int i=0;i<ss.Length;i++) {
													misubdevice msubdevice = ss[i].GetComponent<misubdevice>();
													if (msubdevice != null) {
														for (int j = 0; j < 9; j++) {
															if (ons[j] != null && ons[j] == msubdevice.subdevicename) {
																Color32 cc = new Color32(datain[9], datain[10], datain[11], 255);
																// An LED is updated and refreshed only when its
																// color actually changes.
																if (cc.r != ss[i].ledcolor.r || cc.g != ss[i].ledcolor.g || cc.b != ss[i].ledcolor.b) {
																	ss[i].ledcolor = cc;
																	ss[i].externaldriving = true;
																	ss[i].refresh();
																}
															}
														}
													}

												}
												// The acknowledgement is sent even when no LED
												// matched.
												result = new byte[4];
												result[0] = 255;
												result[1] = 85;
												result[2] = 13;
												result[3] = 10;

											}
											break;
										}
									}
									break;
								}
							}
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Uses the same header parsing and reply shapes as externalexchangeMbot, but with a different
	/// set of devices and some different argument rules.
	/// </summary>
	byte[] externalexchangeMakeBlock(msystem M, byte[] datain) {
		byte[] result = null;
		int dataindex = 0;
		if (dataindex + 1 < datain.Length && datain[dataindex] == 0xff) {
			dataindex++;
			if (dataindex + 1 < datain.Length && datain[dataindex] == 0x55) {
				dataindex++;
				int len = datain[dataindex]; //索引 
				if (dataindex + 1 < datain.Length) {
					dataindex++;
					int idx = datain[dataindex]; //序列号
					if (dataindex + 1 < datain.Length) {
						dataindex++;
						int action = datain[dataindex];
						if (dataindex + 1 < datain.Length) {
							dataindex++;
							int deviceid = datain[dataindex];
							if (dataindex + 1 < datain.Length) {
								dataindex++;
								switch (action) {
									case 0x01: {
										switch (deviceid) {
											case 0x06: {
												//陀螺仪
												int axis = datain[7];
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												float angle = 0;
												switch (axis) {
													case 1: {
														angle = M.gameObject.transform.eulerAngles.x;
														// Folds the angle into -180..180: an x of 350
														// reports -10, and on axis 2 a z of 350 gives -350,
														// which reports 10.
														if (angle > 180)
															angle = -360 + angle;
														if (angle < -180)
															angle = 360 + angle;
													}
													break;
													case 2: {
														angle = -M.gameObject.transform.eulerAngles.z;
														if (angle > 180)
															angle = -360 + angle;
														if (angle < -180)
															angle = 360 + angle;
													}
													break;
													case 3: {
														angle = M.gameObject.transform.eulerAngles.y;
														if (angle > 180)
															angle = -360 + angle;
														if (angle < -180)
															angle = 360 + angle;
													}
													break;
												}
												Array.Copy(BitConverter.GetBytes(angle), 0, result, 4, 4);
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
											case 0x07: {
												//麦克风
												subsensorsoundloudness[] ss = M.gameObject.GetComponentsInChildren<subsensorsoundloudness>();
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												float v = 140;
												// Reports 140 plus loudness times 300, so 0.5 gives
												// 290; without exactly one sound sensor, the value
												// stays 140.
												if (ss.Length == 1) {
													v = (float)(ss[0].loudness * 300) + 140;
												}
												Array.Copy(BitConverter.GetBytes(v), 0, result, 4, 4);
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
											case 27: {
												//time
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												float v = 20; //给个20这样触发时间不会乱跳
												Array.Copy(BitConverter.GetBytes(v), 0, result, 4, 4);
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
											case 0x01: {
												//超声波
												subsensordistance[] ss = M.gameObject.GetComponentsInChildren<subsensordistance>();
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												if (ss.Length == 1) {
													float d;
													if (ss[0].getshortest(out d) == false) {
														d = 1;
													}
													d = d * 400;

													Array.Copy(BitConverter.GetBytes(d), 0, result, 4, 4);
												}

												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
											case 0x03: {
												//光传感器
												UInt32 port = datain[dataindex];
												subsensorlightintensity[] ss = M.gameObject.GetComponentsInChildren<subsensorlightintensity>();
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												float intensity = 0;
												if (ss.Length > 0) {
													// Port 3 selects the first named sensor and every
													// other port selects the second; with no match the
													// value stays 0.
													string subdevicename = port == 3 ? "Lightsensor1" : "Lightsensor2";
													for (int i = 0; i < ss.Length; i++) {
														misubdevice misub = ss[i].GetComponent<misubdevice>();
														if (misub != null && misub.subdevicename == subdevicename) {
															intensity = (float)ss[i].intensity * 1023;
														}
													}
													Array.Copy(BitConverter.GetBytes(intensity), 0, result, 4, 4);
												}
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
											case 0x11: {
												//跟随传感器
												subsensorline[] ss = M.gameObject.GetComponentsInChildren<subsensorline>();
												float disable = 0x3;
												result = new byte[2 + 4 + 2 + 2];
												result[0] = 255;
												result[1] = 85;
												result[2] = 0;
												result[3] = 2;
												if (ss.Length == 2) { //两个跟随传感器
													if (ss[0].incontact.Count > 0) {
														disable = disable - 1;
													}
													if (ss[1].incontact.Count > 0) {
														disable = disable - 2;
													}
												}
												Array.Copy(BitConverter.GetBytes(disable), 0, result, 4, 4);
												result[0 + 2 + 4 + 2] = 13;
												result[1 + 2 + 4 + 2] = 10;
											}
											break;
										}
									}
									break;
									case 0x02: {
										switch (deviceid) {
											case 0x05: {
												//电机
												if (dataindex + 4 <= datain.Length) {
													subbasicwheel[] ss = M.gameObject.GetComponentsInChildren<subbasicwheel>();
													Int16 speedleft = BitConverter.ToInt16(datain, dataindex);
													Int16 speedright = BitConverter.ToInt16(datain, dataindex + 2);
													// The right speed is negated, so 100 becomes -100.
													// Wheels whose subdevicename contains "Right" take
													// that speed, every other named wheel takes the left
													// speed, and wheels without misubdevice are skipped.
													speedright = (Int16)(0 - speedright);
													for (int i=0;i< ss.Length; i++) {
														misubdevice misub = ss[i].GetComponent<misubdevice>();
														if (misub != null) {
															if (misub.subdevicename.IndexOf("Right")>=0) { //使用M的2个装置作为电机驱动输出组件
																ss[i].gm = speedright;
																ss[i].externaldriving = true;
															} else {
																ss[i].gm = speedleft;
																ss[i].externaldriving = true;
															}
														}
													}
													result = new byte[4];
													result[0] = 255;
													result[1] = 85;
													result[2] = 13;
													result[3] = 10;
												}
											}
											break;
											case 34: { //buzzer
												// This device skips one argument byte, so frequency
												// and duration are read from bytes 7 to 10.
												dataindex++;
												if (dataindex + 4 <= datain.Length) {
													sounds[] ss = M.gameObject.GetComponentsInChildren<sounds>();
													if (ss.Length == 1) {
														UInt16 freq = BitConverter.ToUInt16(datain, dataindex);
														UInt16 duration = BitConverter.ToUInt16(datain, dataindex + 2);
														ss[0].frequency = freq; //频率
														ss[0].duration = duration; //时长
														ss[0].startplay();
													}

													result = new byte[4];
													result[0] = 255;
													result[1] = 85;
													result[2] = 13;
													result[3] = 10;
												}
											}
											break;
											case 0x08: {
												//rgb
												subledrgb[] ss = M.gameObject.GetComponentsInChildren<subledrgb>();
												// Acts only with exactly twelve LEDs and a payload
												// of exactly twelve bytes. Byte 8 selects the LED
												// named "led" plus that number, 0 sets all of them,
												// and for a single LED the loop stops after the
												// first one whose color changes.
												if (ss.Length==12 && datain.Length == 12) {
													string ledname = "led" + datain[8].ToString();
													for (int i=0;i<12;i++) {
														misubdevice msubdevice = ss[i].GetComponent<misubdevice>();
														if (msubdevice !=null) {
															if (datain[8] == 0 || msubdevice.subdevicename==ledname) {
																Color32 cc = new Color32(datain[9], datain[10], datain[11], 255);
																if (cc.r != ss[i].ledcolor.r || cc.g != ss[i].ledcolor.g || cc.b != ss[i].ledcolor.b) {
																	ss[i].ledcolor = cc;
																	ss[i].externaldriving = true;
																	ss[i].refresh();
																	if (datain[8] != 0) {
																		break;
																	}
																}
															}

														}
													}

												}
												result = new byte[4];
												result[0] = 255;
												result[1] = 85;
												result[2] = 13;
												result[3] = 10;

											}
											break;
										}
									}
									break;
								}
							}
						}
					}
				}
			}
		}
		return result;
	}
}
