/*
 * Represents one LIFX bulb and turns its reports and the platform's light commands into LIFX
 * payloads. The driver creates it from a discovery reply. StateVersion and StateHostFirmware
 * replies then set its capabilities through updateProduct and updateVersion, and LightState and
 * StateLightPower replies set its color and power through updateTelemetry and updateLightPower.
 * The command setters change local fields first, then build SetColor or SetLightPower payloads and
 * pass them to Owner.send with a per-bulb sequence number. kBrightness and kelvin remember the
 * last usable brightness and Kelvin, so turning the bulb on or changing its color never sends
 * zeros.
 */
namespace SOLNOTEC.Devices
{
    using System;
    using System.Linq;
    using SOLNOTEC.BaseClass;

    /// <summary>
    /// One LIFX bulb discovered and controlled over the LAN. Colors are sent in
    /// LIFX 16-bit units.
    /// </summary>
    public class LifxLight : SOLNOTECLightDevice
    {
        /// <summary>
        /// Full scale for hue, saturation and brightness, and the power level that means on.
        /// </summary>
        public const int u16Max = 65535;

        private SOLNOTECLifx owner;
        private LifxProduct product;
        /// <summary>
        /// Only updateTelemetry sets this, and nothing here clears it.
        /// </summary>
        private bool stateKnown = false;

        /// <summary>
        /// The driver tests and sets this under its lock before raising onAdd, so each bulb is
        /// announced once and later changes go out as updates.
        /// </summary>
        internal bool isRegistered = false;

        /// <summary>
        /// The driver's poll adds one before each GetColor and a LightState reply resets it;
        /// reaching missedPolls marks the bulb unavailable.
        /// </summary>
        internal int  missedCount = 0;

        /// <summary>
        /// Stays at the standard LAN port until a StateService reply gives a nonzero port.
        /// </summary>
        private int port = SOLNOTECLifx.lanPort;

        internal int firmwareMajor;
        internal int firmwareMinor;

        /// <summary>
        /// Pre-incremented on every send, so the first packet carries 1, and it wraps from 255 to
        /// 0.
        /// </summary>
        private byte seq;
        private double kBrightness = 1;
        /// <summary>
        /// The last Kelvin reported or set. HSV frames send it, because SetColor always carries a
        /// Kelvin field.
        /// </summary>
        private int kelvin = 3500;

        /// <summary>
        /// The owning LIFX driver.
        /// </summary>
        public SOLNOTECLifx Owner
        {
            get { return owner; }
        }

        private void backReference(SOLNOTECLifx driver)
        {
            owner = driver;
        }

        /// <summary>
        /// Product identity, known once the version handshake completes.
        /// </summary>
        public LifxProduct Product
        {
            get { return product; }
        }

        private void setProduct(LifxProduct p)
        {
            product = p;
        }

        /// <summary>
        /// True once the product/version handshake has completed.
        /// </summary>
        public bool hasVersion
        {
            get { return Product != null; }
        }

        /// <summary>
        /// True once a LightState packet has been received.
        /// </summary>
        public bool hasState
        {
            get { return stateKnown; }
        }

        private void updateHasState(bool b)
        {
            stateKnown = b;
        }

        /// <summary>
        /// True once both the product identity and the color state are known.
        /// </summary>
        public bool isReady
        {
            get { return hasVersion && hasState; }
        }

        /// <summary>
        /// True unless the product is known not to be a light.
        /// </summary>
        public bool isLight
        {
            // An unclassified bulb counts as a light, so it stays in polls until StateVersion
            // proves otherwise.
            get { return Product == null || Product.isLight; }
        }

        /// <summary>
        /// Unicast UDP port for this bulb.
        /// </summary>
        public int Port
        {
            get { return port; }
        }

        internal void updatePort(int p)
        {
            port = p;
        }

        /// <summary>
        /// id is the 12-hex serial from the discovery reply; the driver uses it as the packet
        /// target.
        /// </summary>
        internal LifxLight(SOLNOTECLifx owner, string id, string address)
        {
            backReference(owner);
            ID           = id;
            MAC          = id.ToUpperInvariant();
            SerialNumber = id;
            // For example, id "D073D5123456" gives "LIFX 3456". Shorter ids are used whole, and a
            // null id gives "LIFX ".
            Name         = "LIFX " + tail(id);
            Address      = address;
            Manufacturer = "LIFX";
            Model        = "LIFX Light";

            // LIFX colors are 16-bit.
            IScale.deviceMin = 0;  IScale.deviceMax = u16Max;
            HScale.deviceMin = 0;  HScale.deviceMax = u16Max;
            SScale.deviceMin = 0;  SScale.deviceMax = u16Max;

            TTunitMs  = 1;
            isDimmable = true;
            isColor    = true;
            isCCT      = true;
            // This default range stays until a product reports its own range.
            cct        = new SOLNOTECRange() { min = 1500, max = 9000 };
            T          = kelvin;
            Mode       = SOLNOTECLightMode.hsv;
        }

        private static string tail(string id)
        {
            var s = id ?? string.Empty;
            return s.Length > 4 ? s.Substring(s.Length - 4) : s;
        }

        public override string ToString()
        {
            return string.Format(
                "ID:{0} Name:{1} IP:{2} Model:{3} isAvailable:{4} isOn:{5} kBrightness:{6} Mode:{7} h:{8} s:{9} kelvin:{10}",
                ID, Name, Address, Model,
                isAvailable ? string.Empty : "not", isOn ? "on" : "off",
                kBrightness, Mode, H, S, T);
        }

        #region State

        internal void updateProduct(LifxProduct p)
        {
            onConsole?.Invoke("LifxLight.updateProduct " + ID + " p:" + p);

            setProduct(p);
            Model = p.Name;
            // The Kelvin range depends on both the product and the firmware, so whichever reply
            // arrives second settles the final capabilities.
            refreshCapabilities();
        }

        internal void updateVersion(int major, int minor)
        {
            onConsole?.Invoke("LifxLight.updateVersion " + ID + " " + major + "." + minor);

            firmwareMajor = major;
            firmwareMinor = minor;
            FirmwareVersion = string.Format("{0}.{1}", major, minor);
            refreshCapabilities();
        }

        /// <summary>
        /// Color and Kelvin capabilities from the product and firmware version.
        /// </summary>
        private void refreshCapabilities()
        {
            onConsole?.Invoke("LifxLight.refreshCapabilities ID:" + ID);

            if (Product == null)
                return;

            int lo, hi;
            Product.range(firmwareMajor, firmwareMinor, out lo, out hi);

            isColor = Product.isColor;
            // CCT counts only when the range spans more than a single value.
            isCCT   = hi > lo;

            // The default range is kept when the product reports zero or an inverted range.
            if (lo > 0 && hi >= lo)
            {
                cct = new SOLNOTECRange()
                {
                    min = lo,
                    max = hi
                };
            }

            // Forcing CCT mode makes later applyHSV calls take the setKelvin path.
            if (!isColor)
                Mode = SOLNOTECLightMode.cct;
        }

        internal void updateTelemetry(LifxPacket p)
        {
            // Payload: Hue, Sat, Brightness, Kelvin, Reserved(2), Power, Label(32), Tags(8)
            onConsole?.Invoke("LifxLight.updateTelemetry " + ID);

            try
            {
                // u16 and text return zero or empty when the payload is too short, so a truncated
                // packet reads as zeros and the checks below skip those fields.
                var hue     = p.u16(0);
                var sat     = p.u16(2);
                var bri     = p.u16(4);
                var kelvin  = p.u16(6);
                var power   = p.u16(10);
                var label   = p.text(12, 32);

                // An empty label keeps the generated "LIFX xxxx" name.
                if (label != string.Empty)
                    Name = label;

                // A brightness of 0 is not stored, so a later switch-on still has a usable level.
                if (bri > 0)
                    kBrightness = IScale.fromDevice(bri);

                if (kelvin > 0)
                    this.kelvin = kelvin;

                // Zero saturation is treated as white. For example, sat 0 and kelvin 2700 with a
                // range of 1500..9000 give T 2700 and CCT mode.
                if (isColor && sat > 0)
                {
                    H    = HScale.fromDevice(hue);
                    S    = SScale.fromDevice(sat);
                    Mode = SOLNOTECLightMode.hsv;
                }
                else
                {
                    if (kelvin > 0)
                        T = kelvinClamp(kelvin);
                    Mode = SOLNOTECLightMode.cct;
                }

                isOn = power != 0;
                I    = isOn ? kBrightness : 0;
                updateHasState(true);
            }
            catch (Exception e) { onException?.Invoke("LifxLight.updateTelemetry " + ID, e); }
        }

        internal void updateLightPower(LifxPacket p)
        {
            onConsole?.Invoke("LifxLight.updateLightPower " + ID);
            isOn = p.u16(0) != 0;
            I    = isOn ? kBrightness : 0;
        }

        private int kelvinClamp(int kelvin)
        {
            // For example, with a range of 2500..9000, a request for 2000 gives 2500 and one for
            // 9500 gives 9000.
            return (int)Math.Max(cct.min, Math.Min(cct.max, kelvin));
        }

        #endregion

        #region Dimmable

        // The bulb owns the fade. TT is carried as Duration (ms) on every SetColor and SetLightPower.

        public override void setOn()
        {
            onConsole?.Invoke("LifxLight.setOn ID:" + ID + " TTms:" + TT);

            isOn = true;
            I    = kBrightness;
            // Only the power frame is sent, so the bulb comes back in the color it already holds.
            setPower(true);
        }

        public override void setOff()
        {
            onConsole?.Invoke("LifxLight.setOff ID:" + ID + " TTms:" + TT);

            isOn = false;
            I    = 0;
            setPower(false);
        }

        /// <summary>
        /// Toggle the light from its stored state rather than from bulb echoes.
        /// </summary>
        public void setToggle()
        {
            onConsole?.Invoke("LifxLight.setToggle ID:" + ID);

            // Uses the last commanded or reported isOn, not a fresh query.
            if (isOn)
                setOff();
            else
                setOn();
        }

        public override void setI()
        {
            onConsole?.Invoke("LifxLight.setI ID:" + ID + " I:" + I + " TTms:" + TT);

            // A level that maps to 0 device units switches the bulb off instead. kBrightness is
            // left alone, so setOn restores the previous level.
            if (IScale.toDevice(I) <= 0)
                setOff();
            else
            {
                kBrightness = I;
                // Color is sent before power, so a bulb that was off comes up at the new
                // brightness.
                setLightColor();
                setLightColorPower();
            }
        }

        #endregion

        #region Variable

        public override void setH()
        {
            onConsole?.Invoke("LifxLight.setH ID:" + ID);
            applyHSV();
        }

        public override void setS()
        {
            onConsole?.Invoke("LifxLight.setS ID:" + ID);
            applyHSV();
        }

        public override void setHSV()
        {
            onConsole?.Invoke("LifxLight.setHSV ID:" + ID);
            applyHSV();
        }

        public override void setT()
        {
            onConsole?.Invoke("LifxLight.setT ID:" + ID);
            setKelvin();
        }

        public override void setTV()
        {
            onConsole?.Invoke("LifxLight.setTV ID:" + ID);
            setKelvin();
        }

        public override void setRGB()
        {
            onConsole?.Invoke("LifxLight.setRGB ID:" + ID + " R:" + R + " G:" + G + " B:" + B);

            // RGB carries no brightness, so preserve the existing brightness alongside hue/sat.
            var brightness = I;
            RGBtoHSV(this);
            I = brightness;

            applyHSV();
        }

        private void applyHSV()
        {
            onConsole?.Invoke("LifxLight.setHSV ID:" + ID + " H:" + H + " S:" + S + " I:" + I);

            // A bulb without color ignores H and S and gets a Kelvin frame instead.
            if (!isColor)
            {
                setKelvin();
                return;
            }

            if (I > 0)
                kBrightness = I;

            Mode = SOLNOTECLightMode.hsv;

            setLightColor();
            setLightColorPower();
        }

        private void setKelvin()
        {
            onConsole?.Invoke("LifxLight.setKelvin ID:" + ID + " T:" + T + " I:" + I);

            if (I > 0)
                kBrightness = I;

            // The clamped value is written back, so T shows what was actually sent.
            T    = kelvinClamp(T);
            kelvin = T;
            Mode = SOLNOTECLightMode.cct;

            setLightColor();
            setLightColorPower();
        }

        private void setLightColor()
        {
            onConsole?.Invoke("LifxLight.setLightColor ID:" + ID + " mode:" + Mode);

            bool hsv     = isColor && Mode == SOLNOTECLightMode.hsv;
            // The Kelvin choice: HSV on a CCT bulb sends the remembered kelvin, CCT mode sends the
            // clamped T, and a bulb with no Kelvin range sends cct.min.
            double kelvin = isCCT ? (hsv ? this.kelvin : kelvinClamp(T)) : cct.min;

            // The SetColor payload is byte 0 reserved, hue at 1, saturation at 3, brightness at 5,
            // Kelvin at 7 and a 32-bit fade duration in ms at 9.
            var payload = new byte[13];
            LifxPacket.putU16(payload,  1, hsv ? (ushort)HScale.toDevice(H) : (ushort)0);
            LifxPacket.putU16(payload,  3, hsv ? (ushort)SScale.toDevice(S) : (ushort)0);
            // Brightness is clamped to 1..65535, so a color frame never blacks out the bulb; only
            // SetLightPower switches it off.
            LifxPacket.putU16(payload,  5, (ushort)Math.Max(1, Math.Min(u16Max, IScale.toDevice(kBrightness))));
            LifxPacket.putU16(payload,  7, (ushort)Math.Max(1, kelvin));
            LifxPacket.putU32(payload,  9, (uint)Math.Max(0, TT));

            send(LifxPacket.SetColor, payload);
        }

        private void setLightColorPower()
        {
            onConsole?.Invoke("LifxLight.setLightColorPower ID:" + ID + " isOn:" + isOn);

            // A bulb that is already on gets no extra power frame.
            if (isOn)
                return;

            isOn = true;
            I    = kBrightness;
            setPower(true);
        }

        private void setPower(bool on)
        {
            onConsole?.Invoke("LifxLight.setPower ID:" + ID + " on:" + on);

            var payload = new byte[6];
            // The payload holds a 16-bit level, 0 or full scale, followed by the fade duration in
            // ms at byte 2. A negative TT goes out as 0.
            LifxPacket.putU16(payload, 0, on ? (ushort)u16Max : (ushort)0);
            LifxPacket.putU32(payload, 2, (uint)Math.Max(0, TT));

            send(LifxPacket.SetLightPower, payload);
        }

        internal void send(ushort type, byte[] payload)
        {
            onConsole?.Invoke("LifxLight.send ID:" + ID + " type:" + type);

            // Owner.send drops the packet when Address does not parse as an IP address, but seq
            // has already advanced.
            Owner.send(this, type, payload, ++seq);
        }

        #endregion
    }
}
