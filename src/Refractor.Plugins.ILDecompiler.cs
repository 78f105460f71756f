/*
 * Walks one method body's IL bytes opcode by opcode and turns their stack effects into AST nodes,
 * using the shared mediator's run stack, current block and position table. Prepare loads the bytes
 * and Run loops over them. Run reads each opcode byte and uses it as an index into a 256-entry
 * delegate table; a 0xFE byte goes on to a second table keyed by the next byte. Every handler and
 * Read helper moves the one shared Position cursor, so each handler must consume exactly its
 * operand bytes, or the next dispatch reads an operand byte as an opcode. Statements are added to
 * the current block and keyed in PositionHash by the offset of their opcode byte. Expressions are
 * pushed back onto the run stack.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Refractor.Plugins.ILDecompiler
{
    /// <summary>
    /// I'm running out of constructive names
    /// </summary>
    /// <remarks>Created: 17/11/2006</remarks>
    public class AstSwitchHandler : AstBaseHandler
    {
        
        #region Delegates
        /// <summary>
        /// Takes no arguments and returns nothing, so a handler can only talk to the rest of the
        /// code through Position, Data and the mediator's stack, block and tables.
        /// </summary>
        private delegate void DSwitchDelegate();
        #endregion

        #region Fields
        // Added later
        public byte[] Data = null;
        /// <summary>
        /// Offset of the next unread byte in Data. Run advances it past each opcode byte, and the
        /// Read helpers advance it past operands. Handlers work out statement offsets and branch
        /// targets by subtracting from or adding to its value after the operand has been read.
        /// </summary>
        public int Position = 0;
        /// <summary>
        /// Written only after a handler returns, so while a handler runs it still holds the opcode
        /// byte of the instruction before. For a two-byte instruction it holds 0xFE, not the second
        /// byte.
        /// </summary>
        public byte PreviousInstruction = 0;

        /// <summary>
        /// Indexed by the first byte of an instruction. Bytes with no assignment below, such as
        /// 0x24 or 0xA6, stay null, and invoking a null delegate throws NullReferenceException.
        /// </summary>
        private DSwitchDelegate[] _SFuncs = new DSwitchDelegate[256];
        /// <summary>
        /// Indexed by the byte that follows 0xFE. The 0xFE handler reads that byte with
        /// Data[Position++], so Position is already past both opcode bytes when an MFunc runs.
        /// Unassigned slots such as 0x08 are null.
        /// </summary>
        private DSwitchDelegate[] _MFuncs = new DSwitchDelegate[256];
        #endregion

        #region Constructors
        /// <summary>
        /// _mediator is not declared here, so it comes from the base class; every handler uses it.
        /// The tables are filled once, so every instance carries its own complete set of delegates
        /// bound to itself.
        /// </summary>
        public AstSwitchHandler(AstMediator mediator): base(mediator)
        {
            // Both tables must be filled before Run dispatches through them; the constructor is
            // the only caller shown.
            SetSwitchArrays();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Does nothing, so Data, Position and PreviousInstruction keep their values between
        /// methods. Run resets Position itself, and Prepare replaces Data.
        /// </summary>
        public override void Clear()
        {
            return;
        }

        /// <summary>
        /// Single pass over Data with no backtracking: branch instructions only report their
        /// targets to the BranchHandler and never move Position. So every byte is visited in file
        /// order, and each is read either as an opcode or as an operand.
        /// </summary>
        public void Run()
        {
            // Reset here so a second Run over the same Data starts again from offset zero.
            Position = 0;
            // An empty Data array never enters the loop. A handler whose operand runs past the end
            // throws from the array index or from BitConverter instead of stopping the loop.
            while (Position < Data.Length)
            {

                // One separator per instruction. The handlers then append their opcode name to the
                // same log line.
                Dev.Log.ToFile("\n|");
                // Hooks and try/catch handling run before the opcode byte is consumed, so they see
                // Position at the first byte of the instruction about to be handled.
                _mediator.HookHandler.HandleHooks();
                _mediator.ExceptionHandler.HandleTryCatch();

                // Get current byte and advance the position
                        byte nextInstruction = Data[Position];
                // Advancing before dispatch is what handlers rely on. For example, a handler with
                // no operand finds its own opcode at Position - 1, and the short branches find the
                // end of their instruction at Position after reading one more byte.
                Position++;

                // call local method of index
                _SFuncs[nextInstruction]();

                // Kept after dispatch so that the next instruction's handlers and hooks can see
                // which opcode came just before them.
                PreviousInstruction = nextInstruction;
            }
        }

        /// <summary>
        /// Copies the body's IL bytes into Data. Position is not touched here; Run resets it. So
        /// Prepare then Run is the required order for each method.
        /// </summary>
        public void Prepare(MethodBody mb)
        {
            this.Data = mb.GetILAsByteArray();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fills the single-byte table by opcode value, then the table for the second byte of
        /// 0xFE-prefixed opcodes. The name suffix of each handler matches the index it is stored
        /// at.
        /// </summary>
        void SetSwitchArrays()
        {
            // Single-byte opcodes, keyed by the byte value. 0xFE is also stored here and acts as
            // the gateway to the second table.
            _SFuncs[0x00] = SFunc_0x00_nop;
            _SFuncs[0x01] = SFunc_0x01_break;
            _SFuncs[0x02] = SFunc_0x02_ldarg_0;
            _SFuncs[0x03] = SFunc_0x03_ldarg_1;
            _SFuncs[0x04] = SFunc_0x04_ldarg_2;
            _SFuncs[0x05] = SFunc_0x05_ldarg_3;
            _SFuncs[0x06] = SFunc_0x06_ldloc_0;
            _SFuncs[0x07] = SFunc_0x07_ldloc_1;
            _SFuncs[0x08] = SFunc_0x08_ldloc_2;
            _SFuncs[0x09] = SFunc_0x09_ldloc_3;
            _SFuncs[0x0A] = SFunc_0x0A_stloc_0;
            _SFuncs[0x0B] = SFunc_0x0B_stloc_1;
            _SFuncs[0x0C] = SFunc_0x0C_stloc_2;
            _SFuncs[0x0D] = SFunc_0x0D_stloc_3;
            _SFuncs[0x0E] = SFunc_0x0E_ldarg_s;
            _SFuncs[0x0F] = SFunc_0x0F_ldarga_s;
            _SFuncs[0x10] = SFunc_0x10_starg_s;
            _SFuncs[0x11] = SFunc_0x11_ldloc_s;
            _SFuncs[0x12] = SFunc_0x12_ldloca_s;
            _SFuncs[0x13] = SFunc_0x13_stloc_s;
            _SFuncs[0x14] = SFunc_0x14_ldnull;
            _SFuncs[0x15] = SFunc_0x15_ldc_i4_m1;
            _SFuncs[0x16] = SFunc_0x16_ldc_i4_0;
            _SFuncs[0x17] = SFunc_0x17_ldc_i4_1;
            _SFuncs[0x18] = SFunc_0x18_ldc_i4_2;
            _SFuncs[0x19] = SFunc_0x19_ldc_i4_3;
            _SFuncs[0x1A] = SFunc_0x1A_ldc_i4_4;
            _SFuncs[0x1B] = SFunc_0x1B_ldc_i4_5;
            _SFuncs[0x1C] = SFunc_0x1C_ldc_i4_6;
            _SFuncs[0x1D] = SFunc_0x1D_ldc_i4_7;
            _SFuncs[0x1E] = SFunc_0x1E_ldc_i4_8;
            _SFuncs[0x1F] = SFunc_0x1F_ldc_i4_s;
            _SFuncs[0x20] = SFunc_0x20_ldc_i4;
            _SFuncs[0x21] = SFunc_0x21_ldc_i8;
            _SFuncs[0x22] = SFunc_0x22_ldc_r4;
            _SFuncs[0x23] = SFunc_0x23_ldc_r8;
            _SFuncs[0x25] = SFunc_0x25_dup;
            _SFuncs[0x26] = SFunc_0x26_pop;
            _SFuncs[0x27] = SFunc_0x27_jmp;
            _SFuncs[0x28] = SFunc_0x28_call;
            _SFuncs[0x29] = SFunc_0x29_calli;
            _SFuncs[0x2A] = SFunc_0x2A_ret;
            _SFuncs[0x2B] = SFunc_0x2B_br_s;
            _SFuncs[0x2C] = SFunc_0x2C_brfalse_s;
            _SFuncs[0x2D] = SFunc_0x2D_brtrue_s;
            _SFuncs[0x2E] = SFunc_0x2E_beq_s;
            _SFuncs[0x2F] = SFunc_0x2F_bge_s;
            _SFuncs[0x30] = SFunc_0x30_bgt_s;
            _SFuncs[0x31] = SFunc_0x31_ble_s;
            _SFuncs[0x32] = SFunc_0x32_blt_s;
            _SFuncs[0x33] = SFunc_0x33_bne_un_s;
            _SFuncs[0x34] = SFunc_0x34_bge_un_s;
            _SFuncs[0x35] = SFunc_0x35_bgt_un_s;
            _SFuncs[0x36] = SFunc_0x36_ble_un_s;
            _SFuncs[0x37] = SFunc_0x37_blt_un_s;
            _SFuncs[0x38] = SFunc_0x38_br;
            _SFuncs[0x39] = SFunc_0x39_brfalse;
            _SFuncs[0x3A] = SFunc_0x3A_brtrue;
            _SFuncs[0x3B] = SFunc_0x3B_beq;
            _SFuncs[0x3C] = SFunc_0x3C_bge;
            _SFuncs[0x3D] = SFunc_0x3D_bgt;
            _SFuncs[0x3E] = SFunc_0x3E_ble;
            _SFuncs[0x3F] = SFunc_0x3F_blt;
            _SFuncs[0x40] = SFunc_0x40_bne_un;
            _SFuncs[0x41] = SFunc_0x41_bge_un;
            _SFuncs[0x42] = SFunc_0x42_bgt_un;
            _SFuncs[0x43] = SFunc_0x43_ble_un;
            _SFuncs[0x44] = SFunc_0x44_blt_un;
            _SFuncs[0x45] = SFunc_0x45_switch;
            _SFuncs[0x46] = SFunc_0x46_ldind_i1;
            _SFuncs[0x47] = SFunc_0x47_ldind_u1;
            _SFuncs[0x48] = SFunc_0x48_ldind_i2;
            _SFuncs[0x49] = SFunc_0x49_ldind_u2;
            _SFuncs[0x4A] = SFunc_0x4A_ldind_i4;
            _SFuncs[0x4B] = SFunc_0x4B_ldind_u4;
            _SFuncs[0x4C] = SFunc_0x4C_ldind_i8;
            _SFuncs[0x4D] = SFunc_0x4D_ldind_i;
            _SFuncs[0x4E] = SFunc_0x4E_ldind_r4;
            _SFuncs[0x4F] = SFunc_0x4F_ldind_r8;
            _SFuncs[0x50] = SFunc_0x50_ldind_ref;
            _SFuncs[0x51] = SFunc_0x51_stind_ref;
            _SFuncs[0x52] = SFunc_0x52_stind_i1;
            _SFuncs[0x53] = SFunc_0x53_stind_i2;
            _SFuncs[0x54] = SFunc_0x54_stind_i4;
            _SFuncs[0x55] = SFunc_0x55_stind_i8;
            _SFuncs[0x56] = SFunc_0x56_stind_r4;
            _SFuncs[0x57] = SFunc_0x57_stind_r8;
            _SFuncs[0x58] = SFunc_0x58_add;
            _SFuncs[0x59] = SFunc_0x59_sub;
            _SFuncs[0x5A] = SFunc_0x5A_mul;
            _SFuncs[0x5B] = SFunc_0x5B_div;
            _SFuncs[0x5C] = SFunc_0x5C_div_un;
            _SFuncs[0x5D] = SFunc_0x5D_rem;
            _SFuncs[0x5E] = SFunc_0x5E_rem_un;
            _SFuncs[0x5F] = SFunc_0x5F_and;
            _SFuncs[0x60] = SFunc_0x60_or;
            _SFuncs[0x61] = SFunc_0x61_xor;
            _SFuncs[0x62] = SFunc_0x62_shl;
            _SFuncs[0x63] = SFunc_0x63_shr;
            _SFuncs[0x64] = SFunc_0x64_shr_un;
            _SFuncs[0x65] = SFunc_0x65_neg;
            _SFuncs[0x66] = SFunc_0x66_not;
            _SFuncs[0x67] = SFunc_0x67_conv_i1;
            _SFuncs[0x68] = SFunc_0x68_conv_i2;
            _SFuncs[0x69] = SFunc_0x69_conv_i4;
            _SFuncs[0x6A] = SFunc_0x6A_conv_i8;
            _SFuncs[0x6B] = SFunc_0x6B_conv_r4;
            _SFuncs[0x6C] = SFunc_0x6C_conv_r8;
            _SFuncs[0x6D] = SFunc_0x6D_conv_u4;
            _SFuncs[0x6E] = SFunc_0x6E_conv_u8;
            _SFuncs[0x6F] = SFunc_0x6F_callvirt;
            _SFuncs[0x70] = SFunc_0x70_cpobj;
            _SFuncs[0x71] = SFunc_0x71_ldobj;
            _SFuncs[0x72] = SFunc_0x72_ldstr;
            _SFuncs[0x73] = SFunc_0x73_newobj;
            _SFuncs[0x74] = SFunc_0x74_castclass;
            _SFuncs[0x75] = SFunc_0x75_isinst;
            _SFuncs[0x76] = SFunc_0x76_conv_r_un;
            _SFuncs[0x79] = SFunc_0x79_unbox;
            _SFuncs[0x7A] = SFunc_0x7A_throw;
            _SFuncs[0x7B] = SFunc_0x7B_ldfld;
            _SFuncs[0x7C] = SFunc_0x7C_ldflda;
            _SFuncs[0x7D] = SFunc_0x7D_stfld;
            _SFuncs[0x7E] = SFunc_0x7E_ldsfld;
            _SFuncs[0x7F] = SFunc_0x7F_ldsflda;
            _SFuncs[0x80] = SFunc_0x80_stsfld;
            _SFuncs[0x81] = SFunc_0x81_stobj;
            _SFuncs[0x82] = SFunc_0x82_conv_ovf_i1_un;
            _SFuncs[0x83] = SFunc_0x83_conv_ovf_i2_un;
            _SFuncs[0x84] = SFunc_0x84_conv_ovf_i4_un;
            _SFuncs[0x85] = SFunc_0x85_conv_ovf_i8_un;
            _SFuncs[0x86] = SFunc_0x86_conv_ovf_u1_un;
            _SFuncs[0x87] = SFunc_0x87_conv_ovf_u2_un;
            _SFuncs[0x88] = SFunc_0x88_conv_ovf_u4_un;
            _SFuncs[0x89] = SFunc_0x89_conv_ovf_u8_un;
            _SFuncs[0x8A] = SFunc_0x8A_conv_ovf_i_un;
            _SFuncs[0x8B] = SFunc_0x8B_conv_ovf_u_un;
            _SFuncs[0x8C] = SFunc_0x8C_box;
            _SFuncs[0x8D] = SFunc_0x8D_newarr;
            _SFuncs[0x8E] = SFunc_0x8E_ldlen;
            _SFuncs[0x8F] = SFunc_0x8F_ldelema;
            _SFuncs[0x90] = SFunc_0x90_ldelem_i1;
            _SFuncs[0x91] = SFunc_0x91_ldelem_u1;
            _SFuncs[0x92] = SFunc_0x92_ldelem_i2;
            _SFuncs[0x93] = SFunc_0x93_ldelem_u2;
            _SFuncs[0x94] = SFunc_0x94_ldelem_i4;
            _SFuncs[0x95] = SFunc_0x95_ldelem_u4;
            _SFuncs[0x96] = SFunc_0x96_ldelem_i8;
            _SFuncs[0x97] = SFunc_0x97_ldelem_i;
            _SFuncs[0x98] = SFunc_0x98_ldelem_r4;
            _SFuncs[0x99] = SFunc_0x99_ldelem_r8;
            _SFuncs[0x9A] = SFunc_0x9A_ldelem_ref;
            _SFuncs[0x9B] = SFunc_0x9B_stelem_i;
            _SFuncs[0x9C] = SFunc_0x9C_stelem_i1;
            _SFuncs[0x9D] = SFunc_0x9D_stelem_i2;
            _SFuncs[0x9E] = SFunc_0x9E_stelem_i4;
            _SFuncs[0x9F] = SFunc_0x9F_stelem_i8;
            _SFuncs[0xA0] = SFunc_0xA0_stelem_r4;
            _SFuncs[0xA1] = SFunc_0xA1_stelem_r8;
            _SFuncs[0xA2] = SFunc_0xA2_stelem_ref;
            _SFuncs[0xA3] = SFunc_0xA3_ldelem;
            _SFuncs[0xA4] = SFunc_0xA4_stelem;
            _SFuncs[0xA5] = SFunc_0xA5_unbox_any;
            _SFuncs[0xB3] = SFunc_0xB3_conv_ovf_i1;
            _SFuncs[0xB4] = SFunc_0xB4_conv_ovf_u1;
            _SFuncs[0xB5] = SFunc_0xB5_conv_ovf_i2;
            _SFuncs[0xB6] = SFunc_0xB6_conv_ovf_u2;
            _SFuncs[0xB7] = SFunc_0xB7_conv_ovf_i4;
            _SFuncs[0xB8] = SFunc_0xB8_conv_ovf_u4;
            _SFuncs[0xB9] = SFunc_0xB9_conv_ovf_i8;
            _SFuncs[0xBA] = SFunc_0xBA_conv_ovf_u8;
            _SFuncs[0xC2] = SFunc_0xC2_refanyval;
            _SFuncs[0xC3] = SFunc_0xC3_ckfinite;
            _SFuncs[0xC6] = SFunc_0xC6_mkrefany;
            _SFuncs[0xD0] = SFunc_0xD0_ldtoken;
            _SFuncs[0xD1] = SFunc_0xD1_conv_u2;
            _SFuncs[0xD2] = SFunc_0xD2_conv_u1;
            _SFuncs[0xD3] = SFunc_0xD3_conv_i;
            _SFuncs[0xD4] = SFunc_0xD4_conv_ovf_i;
            _SFuncs[0xD5] = SFunc_0xD5_conv_ovf_u;
            _SFuncs[0xD6] = SFunc_0xD6_add_ovf;
            _SFuncs[0xD7] = SFunc_0xD7_add_ovf_un;
            _SFuncs[0xD8] = SFunc_0xD8_mul_ovf;
            _SFuncs[0xD9] = SFunc_0xD9_mul_ovf_un;
            _SFuncs[0xDA] = SFunc_0xDA_sub_ovf;
            _SFuncs[0xDB] = SFunc_0xDB_sub_ovf_un;
            _SFuncs[0xDC] = SFunc_0xDC_endfinally;
            _SFuncs[0xDD] = SFunc_0xDD_leave;
            _SFuncs[0xDE] = SFunc_0xDE_leave_s;
            _SFuncs[0xDF] = SFunc_0xDF_stind_i;
            _SFuncs[0xE0] = SFunc_0xE0_conv_u;
            _SFuncs[0xF8] = SFunc_0xF8_prefix7;
            _SFuncs[0xF9] = SFunc_0xF9_prefix6;
            _SFuncs[0xFA] = SFunc_0xFA_prefix5;
            _SFuncs[0xFB] = SFunc_0xFB_prefix4;
            _SFuncs[0xFC] = SFunc_0xFC_prefix3;
            _SFuncs[0xFD] = SFunc_0xFD_prefix2;
            // 0xFE is the only entry whose handler reads a further byte and dispatches again
            // instead of handling an instruction itself.
            _SFuncs[0xFE] = SFunc_0xFE_prefix1;
            _SFuncs[0xFF] = SFunc_0xFF_prefixref;

            // Second-byte table. An index here is the byte after 0xFE, so 0x01 stands for the
            // two-byte sequence FE 01.
            _MFuncs[0x00] = MFunc_0x00_arglist;
            _MFuncs[0x01] = MFunc_0x01_ceq;
            _MFuncs[0x02] = MFunc_0x02_cgt;
            _MFuncs[0x03] = MFunc_0x03_cgt_un;
            _MFuncs[0x04] = MFunc_0x04_clt;
            _MFuncs[0x05] = MFunc_0x05_clt_un;
            _MFuncs[0x06] = MFunc_0x06_ldftn;
            _MFuncs[0x07] = MFunc_0x07_ldvirtftn;
            _MFuncs[0x09] = MFunc_0x09_ldarg;
            _MFuncs[0x0A] = MFunc_0x0A_ldarga;
            _MFuncs[0x0B] = MFunc_0x0B_starg;
            _MFuncs[0x0C] = MFunc_0x0C_ldloc;
            _MFuncs[0x0D] = MFunc_0x0D_ldloca;
            _MFuncs[0x0E] = MFunc_0x0E_stloc;
            _MFuncs[0x0F] = MFunc_0x0F_localloc;
            _MFuncs[0x11] = MFunc_0x11_endfilter;
            _MFuncs[0x12] = MFunc_0x12_unaligned_;
            _MFuncs[0x13] = MFunc_0x13_volatile_;
            _MFuncs[0x14] = MFunc_0x14_tail_;
            _MFuncs[0x15] = MFunc_0x15_initobj;
            _MFuncs[0x16] = MFunc_0x16_constrained_;
            _MFuncs[0x17] = MFunc_0x17_cpblk;
            _MFuncs[0x18] = MFunc_0x18_initblk;
            _MFuncs[0x1A] = MFunc_0x1A_rethrow;
            _MFuncs[0x1C] = MFunc_0x1C_sizeof;
            _MFuncs[0x1D] = MFunc_0x1D_refanytype;
            _MFuncs[0x1E] = MFunc_0x1E_readonly_;
        }

        /// <summary>
        /// So that we only have to edit one piece of code if we change
        /// the design.
        /// </summary>
        void HandleAssignment()
        {
            // Shared by the stind.* handlers. The value sits on top of the stack and the target
            // address is below it, so the first pop yields the value and the second yields the
            // target. Insert at 0 puts the target first, giving children [target, value].
            AstNode anode = new AstNode(AstNodeKind.Assignment);
            anode.Add(_mediator.PopStack());
            anode.Insert(0, _mediator.PopStack());
            _mediator.CurrentBlock.Add(anode);

            // The stind.* opcodes have no operand, so Position - 1 is the offset of the opcode
            // byte, and the statement is keyed by where its instruction starts.
            _mediator.PositionHash[Position - 1] = anode;
        }

        /// <summary>
        /// Builds an Assignment whose children are [local, value]. The local object comes from
        /// MethodLocals by index, so every store and load of that slot refers to the same object.
        /// Only one value is popped from the stack.
        /// </summary>
        void HandleLocal(int idx, int operandSize = 0)
        {
            AstNode anode = new AstNode(AstNodeKind.Assignment);
            anode.Add(_mediator.MethodLocals[idx]);
            anode.Add(_mediator.PopStack());
            _mediator.CurrentBlock.Add(anode);

            // stloc.0 to stloc.3 have no operand, so Position - 1 is the opcode byte. For stloc.s,
            // the operand byte has already been read, so operandSize steps back over it.
            _mediator.PositionHash[Position - 1 - operandSize] = anode;
        }

        /// <summary>
        /// Builds an Assignment whose children are [parameter, value] for starg.s. The IL index is
        /// shifted down by one, matching ldarg.1 reading MethodParameters[0] while ldarg.0 stands
        /// for "this". For example, starg.s 2 assigns MethodParameters[1].
        /// </summary>
        void HandleParam(int idx)
        {
            AstNode anode = new AstNode(AstNodeKind.Assignment);
            anode.Add(_mediator.MethodParameters[idx - 1]);
            anode.Add(_mediator.PopStack());
            _mediator.CurrentBlock.Add(anode);

            // starg.s is one opcode byte plus one operand byte, both already read. If it sits at
            // offset 10, Position is 12 and the key is 10.
            _mediator.PositionHash[Position - 2] = anode;
        }

        /// <summary>
        /// Pops the right operand first because it is on top, then inserts the left operand at 0 to
        /// get [left, right]. The node is pushed back as an expression, not added to the block. For
        /// example, ldc.i4.2, ldc.i4.3, sub gives Subtract [2, 3], meaning 2 - 3.
        /// </summary>
        void HandleBinaryOp(AstNodeKind kind)
        {
            AstNode anode = new AstNode(kind);
            anode.Add(_mediator.PopStack());
            anode.Insert(0, _mediator.PopStack());
            _mediator.RunStack.Push(anode);
        }

        /// <summary>
        /// Same pop and insert order as HandleBinaryOp, giving [left, right], and the result is
        /// left on the stack for a later branch, store or return to consume. The signed and
        /// unsigned compare opcodes pass the same kind.
        /// </summary>
        void HandleComparison(AstNodeKind kind)
        {
            AstNode anode = new AstNode(kind);
            anode.Add(_mediator.PopStack());
            anode.Insert(0, _mediator.PopStack());
            _mediator.RunStack.Push(anode);
        }

        short ReadInt16()
        {
            // Little-endian: C# evaluates the two Position++ reads left to right, so the first
            // byte is the low one. Bytes 0x34 0x12 give 0x1234. The cast to short makes 0xFF 0xFF
            // read as -1.
            return (short)(Data[Position++] | (Data[Position++] << 8));
        }

        ushort ReadUInt16()
        {
            // Same two-byte little-endian read as ReadInt16, but the cast keeps the result
            // unsigned, so 0xFF 0xFF reads as 65535. The long-form variable opcodes use this for
            // their index.
            return (ushort)(Data[Position++] | (Data[Position++] << 8));
        }

        int ReadInt32()
        {
            // Four bytes, little-endian, evaluated left to right. No cast is needed: shifting the
            // top byte by 24 fills the sign bit of the int, so bytes FE FF FF FF read as -2. This
            // lets backward branch offsets come out negative.
            return Data[Position++] | (Data[Position++] << 8) | (Data[Position++] << 16) | (Data[Position++] << 24);
        }

        long ReadInt64()
        {
            // The first byte is widened to ulong when it is ORed with the others. Each later byte
            // is cast to ulong before its shift, because an int shift by 32 or more would wrap the
            // shift count and lose the upper bytes. The final cast to long reinterprets the 64
            // bits as signed.
            return (long)(Data[Position++] | (((ulong)Data[Position++]) << 8)
                | (((ulong)Data[Position++]) << 16) | (((ulong)Data[Position++]) << 24)
                | (((ulong)Data[Position++]) << 32) | (((ulong)Data[Position++]) << 40)
                | (((ulong)Data[Position++]) << 48) | (((ulong)Data[Position++]) << 56));
        }

        float ReadSingle()
        {
            // BitConverter reads four bytes at Position but does not move the cursor, so the next
            // line advances it by hand.
            float val = BitConverter.ToSingle(Data, Position);
            Position += 4;
            return val;
        }

        double ReadDouble()
        {
            // Same pattern as ReadSingle, with eight bytes for a double.
            double val = BitConverter.ToDouble(Data, Position);
            Position += 8;
            return val;
        }

        sbyte ReadSByte()
        {
            // Reinterprets the byte as signed, so 0xFE reads as -2. The short branches use this
            // for offsets that can point backwards.
            return (sbyte)Data[Position++];
        }

        byte ReadByte()
        {
            // Unsigned single byte, used for the one-byte local and argument indexes of the .s
            // forms, so those indexes run from 0 to 255.
            return Data[Position++];
        }

        #endregion

		#region Single Byte Instructions
        /// <summary>
        /// nop has no operand and produces no node; only the opcode name is logged.
        /// </summary>
        void SFunc_0x00_nop()
        {
            Dev.Log.ToFileAppend("Code=SFunc_0x00_nop");
        }

		void SFunc_0x01_break()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x01_break");
            // break becomes a statement of its own and is keyed at Position - 1, the offset of its
            // operand-less opcode byte.
            AstNode anode = new AstNode(AstNodeKind.Break);
            _mediator.CurrentBlock.Add(anode);

            _mediator.PositionHash[Position - 1] = anode;
		}

		void SFunc_0x02_ldarg_0()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x02_ldarg_0");
            // The implicit first argument is pushed as the plain string "this", not as a parameter
            // object, so later consumers see a string for it.
            _mediator.RunStack.Push("this");
		}

		void SFunc_0x03_ldarg_1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x03_ldarg_1");
            // IL argument 1 is the first entry of MethodParameters, because argument 0 is handled
            // as "this" above.
            _mediator.RunStack.Push(_mediator.MethodParameters[0]);
		}

		void SFunc_0x04_ldarg_2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x04_ldarg_2");
            _mediator.RunStack.Push(_mediator.MethodParameters[1]);
		}

		void SFunc_0x05_ldarg_3()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x05_ldarg_3");
            _mediator.RunStack.Push(_mediator.MethodParameters[2]);
		}

		void SFunc_0x06_ldloc_0()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x06_ldloc_0");
            // Pushes the local object itself, the same one a stloc to slot 0 puts into its
            // Assignment, so loads and stores of a slot share one reference.
            _mediator.RunStack.Push(_mediator.MethodLocals[0]);
		}

		void SFunc_0x07_ldloc_1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x07_ldloc_1");
            _mediator.RunStack.Push(_mediator.MethodLocals[1]);
		}

		void SFunc_0x08_ldloc_2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x08_ldloc_2");
            _mediator.RunStack.Push(_mediator.MethodLocals[2]);
		}

		void SFunc_0x09_ldloc_3()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x09_ldloc_3");
            _mediator.RunStack.Push(_mediator.MethodLocals[3]);
		}

		void SFunc_0x0A_stloc_0()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x0A_stloc_0");
            // The operand size is 0, so HandleLocal keys the statement at Position - 1, the
            // stloc.0 byte.
            HandleLocal(0);
		}

		void SFunc_0x0B_stloc_1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x0B_stloc_1");
            HandleLocal(1);
		}

		void SFunc_0x0C_stloc_2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x0C_stloc_2");
            HandleLocal(2);
		}

		void SFunc_0x0D_stloc_3()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x0D_stloc_3");
            HandleLocal(3);
		}

		void SFunc_0x0E_ldarg_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x0E_ldarg_s");
            // The index byte is read first, so Position is past the whole instruction. Index 1
            // maps to MethodParameters[0], following the same shift as ldarg.1.
            byte idx = ReadByte();
            _mediator.RunStack.Push(_mediator.MethodParameters[idx - 1]);
		}

		void SFunc_0x0F_ldarga_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x0F_ldarga_s");
            // Reads the one-byte index only so that Position moves past it; nothing is pushed.
            ReadByte();
		}

		void SFunc_0x10_starg_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x10_starg_s");
            // The index is read before HandleParam runs, which is why HandleParam steps back two
            // bytes to reach the opcode.
            byte idx = ReadByte();
            HandleParam(idx);
		}

		void SFunc_0x11_ldloc_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x11_ldloc_s");
            // The one-byte index selects the local directly, with no shift, unlike arguments.
            byte idx = ReadByte();
            _mediator.RunStack.Push(_mediator.MethodLocals[idx]);
		}

		void SFunc_0x12_ldloca_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x12_ldloca_s");
            // Consumes the one-byte index to keep Position on the next opcode; the stack is left
            // as it is.
            ReadByte();
		}

		void SFunc_0x13_stloc_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x13_stloc_s");
            byte idx = ReadByte();
            // Passing 1 makes HandleLocal step back over the operand byte as well. For stloc.s at
            // offset 7, the operand is at 8, Position is 9, and the key is 9 - 1 - 1 = 7.
            HandleLocal(idx, 1);
		}

		void SFunc_0x14_ldnull()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x14_ldnull");
            // The null reference itself goes on the stack, so consumers receive null rather than a
            // node.
            _mediator.RunStack.Push(null);
		}

		void SFunc_0x15_ldc_i4_m1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x15_ldc_i4_m1");
            // Constants are pushed as boxed ints. ret depends on this: in a bool method it turns
            // an int 0 or 1 into False or True nodes.
            _mediator.RunStack.Push(-1);
		}

		void SFunc_0x16_ldc_i4_0()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x16_ldc_i4_0");
            _mediator.RunStack.Push(0);
		}

		void SFunc_0x17_ldc_i4_1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x17_ldc_i4_1");
            _mediator.RunStack.Push(1);
		}

		void SFunc_0x18_ldc_i4_2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x18_ldc_i4_2");
            _mediator.RunStack.Push(2);
		}

		void SFunc_0x19_ldc_i4_3()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x19_ldc_i4_3");
            _mediator.RunStack.Push(3);
		}

		void SFunc_0x1A_ldc_i4_4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x1A_ldc_i4_4");
            _mediator.RunStack.Push(4);
		}

		void SFunc_0x1B_ldc_i4_5()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x1B_ldc_i4_5");
            _mediator.RunStack.Push(5);
		}

		void SFunc_0x1C_ldc_i4_6()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x1C_ldc_i4_6");
            _mediator.RunStack.Push(6);
		}

		void SFunc_0x1D_ldc_i4_7()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x1D_ldc_i4_7");
            _mediator.RunStack.Push(7);
		}

		void SFunc_0x1E_ldc_i4_8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x1E_ldc_i4_8");
            _mediator.RunStack.Push(8);
		}

		void SFunc_0x1F_ldc_i4_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x1F_ldc_i4_s");
            // Sign-extends the operand, so 0xF6 pushes -10. The cast to int makes the boxed value
            // an int, which is what ret and conv.i8 test for with "is int".
            _mediator.RunStack.Push((int)(ReadSByte()));
		}

		void SFunc_0x20_ldc_i4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x20_ldc_i4");
            // Four-byte little-endian immediate, pushed as a boxed int.
            _mediator.RunStack.Push(ReadInt32());
		}

		void SFunc_0x21_ldc_i8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x21_ldc_i8");
            // Eight-byte immediate, pushed as a boxed long.
            _mediator.RunStack.Push(ReadInt64());
		}

		void SFunc_0x22_ldc_r4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x22_ldc_r4");
            // Four-byte float immediate. ReadSingle advances Position by exactly four.
            _mediator.RunStack.Push(ReadSingle());
		}

		void SFunc_0x23_ldc_r8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x23_ldc_r8");
            // Eight-byte double immediate. ReadDouble advances Position by exactly eight.
            _mediator.RunStack.Push(ReadDouble());
		}

		void SFunc_0x25_dup()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x25_dup");
            // Pops once and pushes the same object twice, so both stack entries are one reference.
            // dup has no operand, so the Position passed on is the offset of the instruction that
            // follows the dup.
            object o = _mediator.PopStack();
            _mediator.RunStack.Push(o);
            _mediator.RunStack.Push(o);
            _mediator.ConditionHandler.AddDuplicate(Position);
		}

		void SFunc_0x26_pop()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x26_pop");
            // Even though we ignore it, prettier not to deal with it.
            return;
		}

		void SFunc_0x27_jmp()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x27_jmp");
            // jmp carries a four-byte method token. Its value is logged as "Jump To" and stored
            // unchanged in a Jump statement; it is not added to Position.
            int target = ReadInt32();
            Dev.Log.ToFile("\nJump To:" + target);
            AstNode anode = new AstNode(AstNodeKind.Jump);
            anode.Add(target);
            _mediator.CurrentBlock.Add(anode);
		}

		void SFunc_0x28_call()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x28_call");
            // The four-byte method token is read before HandleCall runs, so the CallHandler sees
            // Position already at the next instruction and takes the token as its only input.
            _mediator.CallHandler.HandleCall(ReadInt32());
		}

		void SFunc_0x29_calli()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x29_calli");
            // Sent through the same HandleCall path as call, with its four-byte operand read the
            // same way.
            _mediator.CallHandler.HandleCall(ReadInt32());
		}

		void SFunc_0x2A_ret()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x2A_ret");
            // ret may or may not carry a value. Whether a statement is emitted at all depends on
            // the return type and on whether this ret is the last byte of the body.
            AstNode anode = new AstNode(AstNodeKind.Return);
			
			// Position is already past the single ret byte, so it equals Data.Length only when ret
			// is the final byte of the body.
			bool IsLastInstruction = Position == Data.Length;
			// CurrentMethod must be a MethodInfo here, because the cast throws for any other
			// MemberInfo, such as a ConstructorInfo.
			Type mr = ((MethodInfo)(_mediator.CurrentMethod)).ReturnType;
			bool HasReturn = false;
			
			if (mr != typeof(void))
			{
				// Only non-void methods pop a value, so in a void method the stack is left intact
				// for the flush below.
				object value = _mediator.PopStack();

                // Bool results show up in IL as int constants. A boxed 0 becomes a False node and
                // a boxed 1 becomes a True node, so ldc.i4.1; ret gives Return [True]. Any other
                // int stays as it is. A non-int value is logged and returned unchanged.
                if (mr == typeof(bool))
                {
                    if ((value is int))
                    {
                        if ((int)value == 0) value = new AstNode(AstNodeKind.False);
                        else if ((int)value == 1) value = new AstNode(AstNodeKind.True);
                    }
                    else Dev.Log.ToFile("ret expected Int32 bool");
                }
				
				anode.Add(value);
				HasReturn = true;
			}
			
			// Whatever is still on the run stack is written into the block as statements. Every
			// element is inserted at the same index, the block count before flushing. Because
			// later pops land in front of earlier ones, a stack of A (bottom) and B (top) ends as
			// [..., A, B].
			int insert_idx = _mediator.CurrentBlock.Count;
			while (_mediator.RunStack.Count > 0)
			{
				_mediator.CurrentBlock.Insert(insert_idx, _mediator.PopStack());
			}

			// A void ret at the very end adds no Return statement. An early ret, or any ret with a
			// value, adds one keyed at Position - 1, the ret byte.
			if (!IsLastInstruction || HasReturn)
			{
                _mediator.CurrentBlock.Add(anode);

                _mediator.PositionHash[Position - 1] = anode;
			}
		}

		void SFunc_0x2B_br_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x2B_br_s");
            // Short branch offsets are relative to the end of the instruction, which is Position
            // once the offset byte is read. br.s at 20 with offset 5 gives Position 22 and target
            // 27.
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            // Both the raw offset and the absolute target are passed, and Run does not jump;
            // control flow is left entirely to the BranchHandler.
            _mediator.BranchHandler.HandleUnconditionalBranch(target, curtarget);
		}

		void SFunc_0x2C_brfalse_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x2C_brfalse_s");
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            // The kind passed in tells the BranchHandler what condition to test the popped value
            // against: False for brfalse, True for brtrue.
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.False);
		}

		void SFunc_0x2D_brtrue_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x2D_brtrue_s");
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.True);
		}

		void SFunc_0x2E_beq_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x2E_beq_s");
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            // The comparing branches pass the comparison kind, and the BranchHandler is expected
            // to take its two operands from the stack.
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.Equality);
		}

		void SFunc_0x2F_bge_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x2F_bge_s");
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThanOrEqualTo);
		}

		void SFunc_0x30_bgt_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x30_bgt_s");
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThan);
		}

		void SFunc_0x31_ble_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x31_ble_s");
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThanOrEqualTo);
		}

		void SFunc_0x32_blt_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x32_blt_s");
            int target = ReadSByte();
			int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThan);
		}

		void SFunc_0x33_bne_un_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x33_bne_un_s");
            int target = ReadSByte();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.NotEqualTo);
		}

		void SFunc_0x34_bge_un_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x34_bge_un_s");
            int target = ReadSByte();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            // The unsigned short branches pass the same kinds as their signed forms, so the
            // difference between signed and unsigned is not carried into the tree.
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThanOrEqualTo);
		}

		void SFunc_0x35_bgt_un_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x35_bgt_un_s");
            int target = ReadSByte();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThan);
		}

		void SFunc_0x36_ble_un_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x36_ble_un_s");
            int target = ReadSByte();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThanOrEqualTo);
		}

		void SFunc_0x37_blt_un_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x37_blt_un_s");
            int target = ReadSByte();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThan);
		}

		void SFunc_0x38_br()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x38_br");
            // Long form: a four-byte offset, also relative to the instruction's end. br at 30 with
            // offset 16 gives Position 35 and target 51.
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleUnconditionalBranch(target, curtarget);
		}

		void SFunc_0x39_brfalse()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x39_brfalse");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            // Same as brfalse.s, except the offset is four bytes wide, so Position has moved five
            // bytes past the opcode offset.
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.False);
		}

		void SFunc_0x3A_brtrue()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x3A_brtrue");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.True);
		}

		void SFunc_0x3B_beq()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x3B_beq");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.Equality);
		}

		void SFunc_0x3C_bge()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x3C_bge");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThanOrEqualTo);
		}

		void SFunc_0x3D_bgt()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x3D_bgt");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThan);
		}

		void SFunc_0x3E_ble()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x3E_ble");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThanOrEqualTo);
		}

		void SFunc_0x3F_blt()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x3F_blt");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThan);
		}

		void SFunc_0x40_bne_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x40_bne_un");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.NotEqualTo);
		}

		void SFunc_0x41_bge_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x41_bge_un");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            // Like the short forms, the unsigned long branches use the same kinds as their signed
            // forms.
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThanOrEqualTo);
		}

		void SFunc_0x42_bgt_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x42_bgt_un");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.GreaterThan);
		}

		void SFunc_0x43_ble_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x43_ble_un");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThanOrEqualTo);
		}

		void SFunc_0x44_blt_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x44_blt_un");
            int target = ReadInt32();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
            _mediator.BranchHandler.HandleConditionalBranch(target, curtarget, AstNodeKind.LessThan);
		}

		void SFunc_0x45_switch()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x45_switch");
			// The operand is a four-byte count followed by that many four-byte offsets, so the
			// instruction takes 1 + 4 + 4 × count bytes. A count of 0 reads only the count.
			int count = ReadInt32();
			int[] targets = new int[count];
			for (int i = 0; i < count; i++)
			{
				targets[i] = ReadInt32();
			}
			int[] effectivetargets = new int[count];
			for (int i = 0; i < count; i++)
			{
				// Each offset is relative to the end of the whole instruction, which is why the
				// loop runs only after every offset has been read. For a switch at 40 with count
				// 2, Position is 53, and an offset of 6 gives 59.
				effectivetargets[i] = Position + targets[i];
			}
		}

		void SFunc_0x46_ldind_i1()
		{
            // The ldind.* opcodes have no operand, so Position already points at the next
            // instruction and no read is needed.
            Dev.Log.ToFileAppend("Code=SFunc_0x46_ldind_i1");
		}

		void SFunc_0x47_ldind_u1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x47_ldind_u1");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x48_ldind_i2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x48_ldind_i2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x49_ldind_u2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x49_ldind_u2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x4A_ldind_i4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x4A_ldind_i4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x4B_ldind_u4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x4B_ldind_u4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x4C_ldind_i8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x4C_ldind_i8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x4D_ldind_i()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x4D_ldind_i");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x4E_ldind_r4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x4E_ldind_r4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x4F_ldind_r8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x4F_ldind_r8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x50_ldind_ref()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x50_ldind_ref");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x51_stind_ref()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x51_stind_ref");
			// The stind.* family shares one builder. The statement is keyed at the operand-less
			// opcode byte, so the address and value already on the stack become one Assignment.
			HandleAssignment();
		}

		void SFunc_0x52_stind_i1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x52_stind_i1");
			HandleAssignment();
		}

		void SFunc_0x53_stind_i2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x53_stind_i2");
			HandleAssignment();
		}

		void SFunc_0x54_stind_i4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x54_stind_i4");
			HandleAssignment();
		}

		void SFunc_0x55_stind_i8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x55_stind_i8");
			HandleAssignment();
		}

		void SFunc_0x56_stind_r4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x56_stind_r4");
			HandleAssignment();
		}

		void SFunc_0x57_stind_r8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x57_stind_r8");
			HandleAssignment();
		}

		void SFunc_0x58_add()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x58_add");
            // add is an expression, not a statement, so the node goes back onto the stack for
            // whatever consumes it next.
            HandleBinaryOp(AstNodeKind.Add);
		}

		void SFunc_0x59_sub()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x59_sub");
            HandleBinaryOp(AstNodeKind.Subtract);
		}

		void SFunc_0x5A_mul()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x5A_mul");
            HandleBinaryOp(AstNodeKind.Multiply);
		}

		void SFunc_0x5B_div()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x5B_div");
            HandleBinaryOp(AstNodeKind.Divide);
		}

		void SFunc_0x5C_div_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x5C_div_un");
            // Unlike the branches and compares, unsigned division keeps its own kind,
            // DivideUnsigned, distinct from Divide.
            HandleBinaryOp(AstNodeKind.DivideUnsigned);
		}

		void SFunc_0x5D_rem()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x5D_rem");
            HandleBinaryOp(AstNodeKind.Remainder);
		}

		void SFunc_0x5E_rem_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x5E_rem_un");
            // The bitwise, shift, neg, not and most conv handlers below have no inline operand, so
            // they read nothing; they only log.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x5F_and()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x5F_and");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x60_or()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x60_or");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x61_xor()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x61_xor");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x62_shl()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x62_shl");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x63_shr()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x63_shr");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x64_shr_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x64_shr_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x65_neg()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x65_neg");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x66_not()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x66_not");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x67_conv_i1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x67_conv_i1");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x68_conv_i2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x68_conv_i2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x69_conv_i4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x69_conv_i4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x6A_conv_i8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x6A_conv_i8");
            // A boxed int is widened to a boxed long with the same value, so 5 becomes 5L. Any
            // other value is pushed back with the value it had, after its runtime type is logged.
            object o = _mediator.PopStack();
            if (o is int)
            {
                long res = (int)o;
                _mediator.RunStack.Push(res);
            }
            else if (o is sbyte)
            {
                sbyte res = (sbyte)o;
                _mediator.RunStack.Push(res);
            }
            else
            {
                Dev.Log.ToFile("FAILED CONV:" + o.GetType().FullName);
                _mediator.RunStack.Push(o);
            }
            
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x6B_conv_r4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x6B_conv_r4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x6C_conv_r8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x6C_conv_r8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x6D_conv_u4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x6D_conv_u4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x6E_conv_u8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x6E_conv_u8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x6F_callvirt()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x6F_callvirt");
			// callvirt shares the call path, so the CallHandler is responsible for any difference
			// between virtual and direct calls.
			_mediator.CallHandler.HandleCall(ReadInt32());
		}

		void SFunc_0x70_cpobj()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x70_cpobj");
            // cpobj carries a four-byte type token. Reading it keeps Position on the next opcode,
            // and the token is only logged.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x71_ldobj()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x71_ldobj");
            _mediator.RunStack.Push(ReadInt32());
		}

		void SFunc_0x72_ldstr()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x72_ldstr");
            // The resolved text is wrapped in a QuotedString node. This keeps it apart from the
            // bare "this" string that ldarg.0 pushes.
            AstNode anode = new AstNode(AstNodeKind.QuotedString);
            // The four-byte operand is a string token, and the ResolveHandler turns it into the
            // literal's text.
            anode.Add(_mediator.ResolveHandler.ResolveString(ReadInt32()));
            _mediator.RunStack.Push(anode);
		}

		void SFunc_0x73_newobj()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x73_newobj");
            // newobj carries a constructor token and goes through the same CallHandler path as
            // method calls.
            _mediator.CallHandler.HandleCall(ReadInt32());
		}

		void SFunc_0x74_castclass()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x74_castclass");
            int meta = ReadInt32();
            // castclass and isinst read their four-byte type token and log it; the stack is left
            // as it is.
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x75_isinst()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x75_isinst");
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x76_conv_r_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x76_conv_r_un");
		}

		void SFunc_0x79_unbox()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x79_unbox");
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x7A_throw()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x7A_throw");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x7B_ldfld()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x7B_ldfld");
			// The token is read first, so Position is past the instruction before anything is
			// resolved.
			int key = ReadInt32();
            // Pops the object whose field is loaded and discards it, then pushes the resolved
            // FieldInfo in its place. The owner is therefore not kept in the pushed value.
            _mediator.RunStack.Pop();
			FieldInfo fi = (FieldInfo)_mediator.ResolveHandler.ResolveMember(key);
			_mediator.RunStack.Push(fi);
		}

		void SFunc_0x7C_ldflda()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x7C_ldflda");
            // Only consumes the four-byte field token so that Position stays aligned.
            int key = ReadInt32();
            // keep this around in case we have to do something
            // with it for Assignment
		}

		void SFunc_0x7D_stfld()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x7D_stfld");
            int key = ReadInt32();
            // The token resolves to a member that is cast to FieldInfo; a token for any other kind
            // of member makes this cast throw.
            FieldInfo fi = (FieldInfo)_mediator.ResolveHandler.ResolveMember(key);
            AstNode anode = new AstNode(AstNodeKind.Assignment);
            anode.Add(fi);
            // The value is on top and the owning object is below it, so the children come out as
            // [field, value, object].
            anode.Add(_mediator.PopStack());
            anode.Add(_mediator.PopStack());
            _mediator.CurrentBlock.Add(anode);

            // stfld is one opcode byte plus a four-byte token. At offset 12, Position is 17, and
            // 17 - 5 keys the statement at 12.
            _mediator.PositionHash[Position - 5] = anode;
		}

		void SFunc_0x7E_ldsfld()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x7E_ldsfld");
            // The static field opcodes read their four-byte token to stay aligned; the stack is
            // left as it is.
            int field = ReadInt32();
		}

		void SFunc_0x7F_ldsflda()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x7F_ldsflda");
            int field = ReadInt32();
		}

		void SFunc_0x80_stsfld()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x80_stsfld");
            int field = ReadInt32();
		}

		void SFunc_0x81_stobj()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x81_stobj");
            int meta = ReadInt32();
            // stobj carries a four-byte type token, which is read and logged like the other
            // type-token handlers.
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x82_conv_ovf_i1_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x82_conv_ovf_i1_un");
            // The conv.ovf.*.un group has no operand, so Position already sits on the next opcode.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x83_conv_ovf_i2_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x83_conv_ovf_i2_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x84_conv_ovf_i4_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x84_conv_ovf_i4_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x85_conv_ovf_i8_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x85_conv_ovf_i8_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x86_conv_ovf_u1_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x86_conv_ovf_u1_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x87_conv_ovf_u2_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x87_conv_ovf_u2_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x88_conv_ovf_u4_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x88_conv_ovf_u4_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x89_conv_ovf_u8_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x89_conv_ovf_u8_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x8A_conv_ovf_i_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x8A_conv_ovf_i_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x8B_conv_ovf_u_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x8B_conv_ovf_u_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x8C_box()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x8C_box");
            // box carries a four-byte type token; reading it keeps Position aligned.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x8D_newarr()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x8D_newarr");
            // newarr carries the element type token, four bytes wide, which is read and logged.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x8E_ldlen()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x8E_ldlen");
            // ldlen has no operand and only logs.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x8F_ldelema()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x8F_ldelema");
            int meta = ReadInt32();
            // ldelema carries a four-byte type token.
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0x90_ldelem_i1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x90_ldelem_i1");
            // The typed ldelem.* and stelem.* opcodes have no operand and only log.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x91_ldelem_u1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x91_ldelem_u1");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x92_ldelem_i2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x92_ldelem_i2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x93_ldelem_u2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x93_ldelem_u2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x94_ldelem_i4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x94_ldelem_i4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x95_ldelem_u4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x95_ldelem_u4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x96_ldelem_i8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x96_ldelem_i8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x97_ldelem_i()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x97_ldelem_i");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x98_ldelem_r4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x98_ldelem_r4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x99_ldelem_r8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x99_ldelem_r8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x9A_ldelem_ref()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x9A_ldelem_ref");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x9B_stelem_i()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x9B_stelem_i");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x9C_stelem_i1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x9C_stelem_i1");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x9D_stelem_i2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x9D_stelem_i2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x9E_stelem_i4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x9E_stelem_i4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0x9F_stelem_i8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0x9F_stelem_i8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xA0_stelem_r4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xA0_stelem_r4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xA1_stelem_r8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xA1_stelem_r8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xA2_stelem_ref()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xA2_stelem_ref");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xA3_ldelem()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xA3_ldelem");
            // The general ldelem and stelem forms carry a four-byte type token, unlike the typed
            // forms above.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0xA4_stelem()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xA4_stelem");
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
        }

		void SFunc_0xA5_unbox_any()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xA5_unbox_any");
            // unbox.any reads its four-byte type token and logs it.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0xB3_conv_ovf_i1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xB3_conv_ovf_i1");
            // The checked conv.ovf.* conversions below have no operand.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xB4_conv_ovf_u1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xB4_conv_ovf_u1");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xB5_conv_ovf_i2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xB5_conv_ovf_i2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xB6_conv_ovf_u2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xB6_conv_ovf_u2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xB7_conv_ovf_i4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xB7_conv_ovf_i4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xB8_conv_ovf_u4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xB8_conv_ovf_u4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xB9_conv_ovf_i8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xB9_conv_ovf_i8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xBA_conv_ovf_u8()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xBA_conv_ovf_u8");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xC2_refanyval()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xC2_refanyval");
            // refanyval and mkrefany each carry a four-byte type token.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0xC3_ckfinite()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xC3_ckfinite");
            // ckfinite has no operand and only logs.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xC6_mkrefany()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xC6_mkrefany");
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void SFunc_0xD0_ldtoken()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD0_ldtoken");
            // ldtoken may refer to a type, method or field, so the token is resolved to the
            // general MemberInfo and pushed as it is.
            int key = ReadInt32();
            MemberInfo mi = _mediator.ResolveHandler.ResolveMember(key);
            _mediator.RunStack.Push(mi);
		}

		void SFunc_0xD1_conv_u2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD1_conv_u2");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xD2_conv_u1()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD2_conv_u1");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xD3_conv_i()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD3_conv_i");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xD4_conv_ovf_i()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD4_conv_ovf_i");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xD5_conv_ovf_u()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD5_conv_ovf_u");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xD6_add_ovf()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD6_add_ovf");
            // The checked arithmetic forms have no operand and, unlike add or sub, build no node.
            Dev.Log.ToFile("InlineNone:");
        }

		void SFunc_0xD7_add_ovf_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD7_add_ovf_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xD8_mul_ovf()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD8_mul_ovf");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xD9_mul_ovf_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xD9_mul_ovf_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xDA_sub_ovf()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xDA_sub_ovf");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xDB_sub_ovf_un()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xDB_sub_ovf_un");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xDC_endfinally()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xDC_endfinally");
            // endfinally has no operand and only logs.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xDD_leave()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xDD_leave");
            // leave carries a four-byte offset relative to the end of the instruction. leave at 50
            // with offset 10 gives Position 55 and target 65, which is only logged.
            int target = ReadInt32();
			target = target + Position;
            Dev.Log.ToFile("InlineBrTarget:" + target);
		}

		void SFunc_0xDE_leave_s()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xDE_leave_s");
            // Short form of leave: a one-byte signed offset, also measured from the end of the
            // instruction, logged as "Jump To".
            int target = ReadSByte();
            int curtarget = target + Position;
            Dev.Log.ToFile("\nJump To:" + curtarget);
		}

		void SFunc_0xDF_stind_i()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xDF_stind_i");
            // stind.i has no operand. It is handled apart from the other stind forms and builds no
            // Assignment.
            Dev.Log.ToFile("InlineNone:");
        }

		void SFunc_0xE0_conv_u()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xE0_conv_u");
            // conv.u has no operand and only logs.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xF8_prefix7()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xF8_prefix7");
            // The reserved prefix bytes 0xF8 to 0xFD read nothing further, so the byte after each
            // one is dispatched as a new opcode.
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xF9_prefix6()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xF9_prefix6");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xFA_prefix5()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xFA_prefix5");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xFB_prefix4()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xFB_prefix4");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xFC_prefix3()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xFC_prefix3");
            Dev.Log.ToFile("InlineNone:");
		}

		void SFunc_0xFD_prefix2()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xFD_prefix2");
            Dev.Log.ToFile("InlineNone:");
		}

		// 2 byte opcode
		void SFunc_0xFE_prefix1()
		{
			// Get another byte
            _MFuncs[Data[Position++]]();
		}

		void SFunc_0xFF_prefixref()
		{
            Dev.Log.ToFileAppend("Code=SFunc_0xFF_prefixref");
            // 0xFF reads nothing further, so the next byte is taken as an opcode.
            return;
		}



		#endregion

		#region Two Byte Instructions
		/// <summary>
		/// Two-byte handlers run with Position already past both opcode bytes, since the 0xFE
		/// dispatcher consumed the second one.
		/// </summary>
		void MFunc_0x00_arglist()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x00_arglist");
            Dev.Log.ToFile("InlineNone:");
        }

		void MFunc_0x01_ceq()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x01_ceq");
            // ceq leaves an Equality node [left, right] on the stack, ready for a following
            // branch, store or ret.
            HandleComparison(AstNodeKind.Equality);
		}

		void MFunc_0x02_cgt()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x02_cgt");
			HandleComparison(AstNodeKind.GreaterThan);
		}

		void MFunc_0x03_cgt_un()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x03_cgt_un");
			// cgt.un and clt.un pass the same kinds as cgt and clt, so signedness is not carried
			// into the tree.
			HandleComparison(AstNodeKind.GreaterThan);
		}

		void MFunc_0x04_clt()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x04_clt");
			HandleComparison(AstNodeKind.LessThan);
		}

		void MFunc_0x05_clt_un()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x05_clt_un");
			HandleComparison(AstNodeKind.LessThan);
		}

		void MFunc_0x06_ldftn()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x06_ldftn");
            // ldftn and ldvirtftn consume their four-byte method token; nothing is pushed.
            int key = ReadInt32();
		}

		void MFunc_0x07_ldvirtftn()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x07_ldvirtftn");
            int key = ReadInt32();
		}

		void MFunc_0x09_ldarg()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x09_ldarg");
			// The long-form variable opcodes read a two-byte unsigned index and only log it.
			// Unlike the .s forms, they touch neither MethodParameters nor MethodLocals.
			ushort arg = ReadUInt16();
            Dev.Log.ToFile("InlineVar:" + arg);
		}

		void MFunc_0x0A_ldarga()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x0A_ldarga");
			ushort arg = ReadUInt16();
            Dev.Log.ToFile("InlineVar:" + arg);
		}

		void MFunc_0x0B_starg()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x0B_starg");
			ushort arg = ReadUInt16();
            Dev.Log.ToFile("InlineVar:" + arg);
		}

		void MFunc_0x0C_ldloc()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x0C_ldloc");
			ushort arg = ReadUInt16();
            Dev.Log.ToFile("InlineVar:" + arg);
		}

		void MFunc_0x0D_ldloca()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x0D_ldloca");
			ushort arg = ReadUInt16();
            Dev.Log.ToFile("InlineVar:" + arg);
		}

		void MFunc_0x0E_stloc()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x0E_stloc");
            // stloc with a two-byte index is only logged, so it builds no Assignment and adds no
            // PositionHash entry.
            ushort arg = ReadUInt16();
            Dev.Log.ToFile("InlineVar:" + arg);
		}

		void MFunc_0x0F_localloc()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x0F_localloc");
            // localloc has no operand.
            Dev.Log.ToFile("InlineNone:");
		}

		void MFunc_0x11_endfilter()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x11_endfilter");
            Dev.Log.ToFile("InlineNone:");
		}

		void MFunc_0x12_unaligned_()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x12_unaligned_");
        	// The unaligned. prefix carries one alignment byte, read as signed and logged.
        	sbyte i = ReadSByte();
            Dev.Log.ToFile("InlineI:" + i);
		}

		void MFunc_0x13_volatile_()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x13_volatile_");
            // volatile. and tail. are prefixes with no operand; the instruction they modify is
            // dispatched on the next loop turn.
            Dev.Log.ToFile("InlineNone:");
		}

		void MFunc_0x14_tail_()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x14_tail_");
            Dev.Log.ToFile("InlineNone:");
		}

		void MFunc_0x15_initobj()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x15_initobj");
            // initobj carries a four-byte type token.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void MFunc_0x16_constrained_()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x16_constrained_");
            // constrained. carries a four-byte type token and applies to the following callvirt,
            // which is handled separately on the next turn.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void MFunc_0x17_cpblk()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x17_cpblk");
            // cpblk and initblk have no operand.
            Dev.Log.ToFile("InlineNone:");
		}

		void MFunc_0x18_initblk()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x18_initblk");
            Dev.Log.ToFile("InlineNone:");
		}

		void MFunc_0x1A_rethrow()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x1A_rethrow");
            // rethrow becomes its own statement in the block, but no PositionHash entry is
            // recorded for it.
            AstNode anode = new AstNode(AstNodeKind.Rethrow);
            _mediator.CurrentBlock.Add(anode);
		}

		void MFunc_0x1C_sizeof()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x1C_sizeof");
            // sizeof carries a four-byte type token, which is read and logged.
            int meta = ReadInt32();
            Dev.Log.ToFile("InlineType:" + meta);
		}

		void MFunc_0x1D_refanytype()
		{
            Dev.Log.ToFileAppend("Code=MFunc_0x1D_refanytype");
            // refanytype has no operand.
            Dev.Log.ToFile("InlineNone:");
		}

		void MFunc_0x1E_readonly_()
		{
            // readonly. is a prefix with no operand, so nothing is read and the next byte is
            // dispatched as the instruction it prefixes.
            Dev.Log.ToFileAppend("Code=MFunc_0x1E_readonly_");
		}
		#endregion
	}
}
