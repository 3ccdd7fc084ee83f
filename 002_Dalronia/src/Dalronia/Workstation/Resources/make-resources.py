#!/usr/bin/env python3
"""Draws the Workstation's plain images (PNG icons, the window icon, the drag cursors) and writes
the forms' .resx files that name them (the image lists' ImageStream values are built here too).

Each image is a simple pictogram chosen by a word of its name (error: red disc, warning: yellow
triangle, up/down: arrows, add/remove: plus/minus, folder, page ...), sized by the number in its
name (_16, _24, _20 ...). Run from the repository root: python3 <this file>.
"""
import os, re, struct, zlib

HERE = os.path.dirname(os.path.abspath(__file__))
PREVIEW = os.path.join(HERE, '..', '..', 'Publisher', 'Controls', 'Resources')

WORKSTATION = '''adddocument_32 adddocument_48 addfolder_32 addfolder_48 arrow_down arrow_up browse_16
down_16 error_16 log_error_19 log_warning_19 logs_16 minus_16 preview_icon_16 recycle_16 recycle_48 scanfolder_32
scanfolder_48 sheetadd_16 sheetadd_24 sheetremove_16 sheetremove_24 sort_down_16_10 sort_up_16_10 up_16
warning_16 info_16 exchange_16 help_16 refresh_16 stop_16 sync_16 certificate_16 lock_16 type1_16
formaterrors_20 formatsuccess_20 formatwarnings_20 tag_20 warning_20 error_20 docstagebackground_20
docstagegeneric_20 stageformat_20 stagegeneric20 stageparse_20 stagesave_20 config_16 open_16 duplicate_16
reset_16 preferences_16 pdfoutput_16 signature_16 encryption_16 moveup_16 movedown_16 remove_16 remember_stylesheet_16 warn_16'''.split()
PREVIEW_NAMES = '''attachments_24 author back_24 bookmarks_16_desaturated bookmarks_24 company continuous_24 custom_2
details forward_24 info_24 keywords pages_24 producer single_24 sort_down_24 sort_up_24 statistics sub_info subject
title zoomin_24 zoomout_24'''.split()

RED, YELLOW, GREEN, BLUE, GREY, WHITE, BLACK, ORANGE = (
    (200, 40, 40), (240, 200, 40), (50, 160, 60), (50, 100, 200), (120, 120, 120), (255, 255, 255), (0, 0, 0), (230, 140, 30))


def size_of(name):
    m = re.search(r'_?(\d+)(?:_(\d+))?(?:_[a-z]+)?$', name)
    if m and int(m.group(1)) >= 10:
        return int(m.group(1)), int(m.group(2) or m.group(1))
    return 16, 16


class Canvas:
    def __init__(self, w, h):
        self.w, self.h = w, h
        self.px = [[(0, 0, 0, 0)] * w for _ in range(h)]

    def fill(self, inside, color):
        for y in range(self.h):
            for x in range(self.w):
                if inside(x + 0.5, y + 0.5):
                    self.px[y][x] = color + (255,)

    def disc(self, color, r=0.42):
        cx, cy, rr = self.w / 2, self.h / 2, min(self.w, self.h) * r
        self.fill(lambda x, y: (x - cx) ** 2 + (y - cy) ** 2 <= rr * rr, color)

    def rect(self, color, l=0.15, t=0.15, r=0.85, b=0.85):
        self.fill(lambda x, y: l * self.w <= x <= r * self.w and t * self.h <= y <= b * self.h, color)

    def triangle(self, color, direction, s=0.35):
        cx, cy, d = self.w / 2, self.h / 2, min(self.w, self.h) * s
        def inside(x, y):
            u, v = {'up': (x - cx, cy - y), 'down': (x - cx, y - cy),
                    'left': (y - cy, cx - x), 'right': (y - cy, x - cx)}[direction]
            return -d <= v and abs(u) <= (d - v) / 2
        self.fill(inside, color)

    def bar(self, color, vertical=False):
        t = max(1, min(self.w, self.h) // 8)
        cx, cy, d = self.w / 2, self.h / 2, min(self.w, self.h) * 0.3
        if vertical:
            self.fill(lambda x, y: abs(x - cx) <= t and abs(y - cy) <= d, color)
        else:
            self.fill(lambda x, y: abs(y - cy) <= t and abs(x - cx) <= d, color)

    def png(self):
        raw = b''.join(b'\0' + bytes(c for p in row for c in p) for row in self.px)
        def chunk(t, d):
            return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
        return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', self.w, self.h, 8, 6, 0, 0, 0))
                + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))


def draw(name, w=None, h=None):
    if w is None:
        w, h = size_of(name)
    c = Canvas(w, h)
    n = name.lower()
    if 'error' in n or 'stop' in n:
        c.disc(RED); c.bar(WHITE)
    elif 'warning' in n:
        c.triangle(YELLOW, 'up', 0.42); c.bar(BLACK, vertical=True)
    elif 'success' in n:
        c.disc(GREEN)
    elif 'info' in n or 'help' in n or 'details' in n or 'statistics' in n:
        c.disc(BLUE); c.bar(WHITE, vertical=True)
    elif 'zoomin' in n:
        c.disc(GREY); c.bar(WHITE); c.bar(WHITE, vertical=True)
    elif 'zoomout' in n:
        c.disc(GREY); c.bar(WHITE)
    elif 'back' in n:
        c.triangle(GREEN, 'left')
    elif 'forward' in n:
        c.triangle(GREEN, 'right')
    elif 'duplicate' in n:
        c.rect(GREY, 0.1, 0.1, 0.6, 0.6); c.rect(GREY, 0.4, 0.4, 0.9, 0.9); c.rect(WHITE, 0.45, 0.45, 0.85, 0.85)
    elif 'up' in n and 'sync' not in n:
        c.triangle(BLUE, 'up')
    elif 'down' in n:
        c.triangle(BLUE, 'down')
    elif 'add' in n:
        c.rect(WHITE); c.bar(GREEN); c.bar(GREEN, vertical=True)
    elif 'remove' in n or 'minus' in n or 'recycle' in n or 'reset' in n:
        c.rect(GREY); c.bar(RED)
    elif 'folder' in n or 'browse' in n or 'open' in n:
        c.rect(YELLOW, 0.1, 0.25, 0.9, 0.85)
    elif 'lock' in n or 'certificate' in n or 'encryption' in n or 'signature' in n:
        c.rect(ORANGE, 0.2, 0.4, 0.8, 0.9)
    elif 'sync' in n or 'refresh' in n or 'exchange' in n:
        c.triangle(GREEN, 'right'); c.triangle(GREEN, 'left', 0.2)
    else:
        c.rect(GREY); c.rect(WHITE, 0.2, 0.2, 0.8, 0.8); c.bar(BLUE)
    return c


def write(folder, name, data):
    with open(os.path.join(folder, name), 'wb') as f:
        f.write(data)


def icon(c, cursor=False):
    """A one-image ICO (or CUR) file holding a 32-bit BMP with its AND mask."""
    rows = b''.join(bytes((p[2], p[1], p[0], p[3])) for row in reversed(c.px) for p in row)
    stride = ((c.w + 31) // 32) * 4
    mask = bytes(stride * c.h)
    bmp = struct.pack('<IiiHHIIiiII', 40, c.w, c.h * 2, 1, 32, 0, len(rows) + len(mask), 0, 0, 0, 0) + rows + mask
    hot = (0, 0) if cursor else (1, 32)
    return (struct.pack('<HHH', 0, 2 if cursor else 1, 1)
            + struct.pack('<BBBBHHII', c.w, c.h, 0, 0, hot[0], hot[1], len(bmp), 22) + bmp)





def image_stream(names, size):
    """The serialized ImageListStreamer of an image list (a .resx ImageStream value, base64).

    Its Data is the image list file format: "MSFt", then run-length pairs (count, byte) of the
    list header ("IL", version, count, size, no background colour, 32-bit colour with mask), the
    images in rows of four as a 32-bit BMP and the 1-bit mask BMP (1 = transparent).
    """
    images = [draw(n, size, size) for n in names]
    cols, rows = 4, (len(images) + 3) // 4
    w, h = cols * size, rows * size
    def pixel(x, y):
        i = (y // size) * cols + x // size
        return images[i].px[y % size][x % size] if i < len(images) else (0, 0, 0, 0)
    def bmp(bits, palette, data):
        info = struct.pack('<IiiHHIIiiII', 40, w, h, 1, bits, 0, len(data), 0, 0, len(palette) // 4, 0)
        off = 14 + len(info) + len(palette)
        # bfSize holds the header size: the list reader takes it plus biSizeImage as the BMP's length
        return struct.pack('<2sIHHI', b'BM', off, 0, 0, off) + info + palette + data
    colour = b''.join(bytes((p[2], p[1], p[0], p[3])) for y in reversed(range(h)) for p in (pixel(x, y) for x in range(w)))
    stride = ((w + 31) // 32) * 4
    mask = b''
    for y in reversed(range(h)):
        row = bytearray(stride)
        for x in range(w):
            if pixel(x, y)[3] < 128:
                row[x // 8] |= 0x80 >> (x % 8)
        mask += bytes(row)
    head = struct.pack('<HHHHHHHIH4h', 0x4C49, 0x101, len(images), len(images), 4, size, size, 0xFFFFFFFF, 0x21, -1, -1, -1, -1)
    plain = head + bmp(32, b'', colour) + bmp(1, bytes((0, 0, 0, 0, 255, 255, 255, 0)), mask)
    rle = bytearray(b'MSFt')
    i = 0
    while i < len(plain):
        n = 1
        while i + n < len(plain) and n < 255 and plain[i + n] == plain[i]:
            n += 1
        rle += bytes((n, plain[i]))
        i += n
    def lps(s):
        b, n, out = s.encode(), len(s.encode()), bytearray()
        while True:
            out.append((n & 0x7f) | (0x80 if n > 0x7f else 0))
            n >>= 7
            if not n:
                return bytes(out) + b
    forms = 'System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089'
    nrbf = (struct.pack('<BiiII', 0, 1, -1, 1, 0) + b'\x0c' + struct.pack('<i', 2) + lps(forms)
            + b'\x05' + struct.pack('<i', 1) + lps('System.Windows.Forms.ImageListStreamer') + struct.pack('<i', 1)
            + lps('Data') + bytes((7, 2)) + struct.pack('<i', 2) + b'\x09' + struct.pack('<i', 3)
            + b'\x0f' + struct.pack('<iiB', 3, len(rle), 2) + bytes(rle) + b'\x0b')
    import base64
    return base64.encodebytes(nrbf).decode()


RESX_HEAD = """<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="version"><value>2.0</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <assembly alias="System.Windows.Forms" name="System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" />
"""
DRAWING = 'System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a'

# form (.resx path from the Dalronia source folder) -> resource name -> image file, or an image list
FORMS = {
    'Workstation/MainForm.resx': {
        'buttonBrowseBackground.Image': 'browse_16.png', 'buttonBrowseStylesheet.Image': 'browse_16.png',
        'buttonBrowseDocument.Image': 'browse_16.png', 'buttonShowPreferences.Image': 'preferences_16.png',
        'buttonShowLog.Image': 'logs_16.png', 'buttonShowConfiguration.Image': 'config_16.png',
        'buttonShowEncryptionSettings.Image': 'encryption_16.png', 'buttonShowDigitalSignatures.Image': 'signature_16.png',
        'buttonShowPDFOutputSettings.Image': 'pdfoutput_16.png', 'buttonExpandCollapse.Image': 'arrow_up.png',
        '$this.Icon': 'Workstation.ico'},
    'Workstation/MultipleFileFormatDialog.resx': {'$this.Icon': 'Workstation.ico'},
    'Workstation/OperationForm.resx': {
        'ilDetails.ImageStream': (16, 'info_16 warning_16 error_16 exchange_16 help_16 refresh_16 stop_16 sync_16'),
        '$this.Icon': 'Workstation.ico'},
    'Workstation/FormatLogTreeView.resx': {
        'ilMessageIcons.ImageStream': (20, 'formaterrors_20 formatsuccess_20 formatwarnings_20 tag_20 warning_20 error_20 '
                                           'docstagebackground_20 docstagegeneric_20 stageformat_20 stagegeneric20 '
                                           'stageparse_20 stagesave_20')},
    'Controls/Configuration/ConfigurationControl.resx': {
        'buttonCreateNewConfig.Image': 'sheetadd_16.png', 'buttonOpenConfig.Image': 'open_16.png',
        'buttonDuplicate.Image': 'duplicate_16.png', 'buttonResetConfig.Image': 'reset_16.png'},
    'Controls/Configuration/EncryptionPanel.resx': {'buttonBrowseCertificate.Image': 'browse_16.png'},
    'Controls/Configuration/PDFOutputConfigurationControl.resx': {'buttonBrowseICCProfile.Image': 'browse_16.png'},
    'Core/Ui/Controls/MergeListControl.resx': {
        'menuItemMoveUp.Image': 'moveup_16.png', 'menuItemMoveDown.Image': 'movedown_16.png',
        'menuItemRemove.Image': 'remove_16.png'},
}


def resx(path, entries):
    source = os.path.join(HERE, '..', '..')
    folder = os.path.dirname(os.path.join(source, path))
    out = [RESX_HEAD]
    for name, value in entries.items():
        if isinstance(value, tuple):
            out.append('  <data name="%s" mimetype="application/x-microsoft.net.object.binary.base64">\n    <value>\n%s    </value>\n  </data>\n'
                       % (name, image_stream(value[1].split(), value[0])))
        else:
            ref = os.path.relpath(os.path.join(HERE, value), folder).replace(os.sep, '/')
            kind = 'System.Drawing.Icon' if value.endswith('.ico') else 'System.Drawing.Bitmap'
            out.append('  <data name="%s" type="System.Resources.ResXFileRef, System.Windows.Forms">\n    <value>%s;%s, %s</value>\n  </data>\n'
                       % (name, ref, kind, DRAWING))
    out.append('</root>\n')
    with open(os.path.join(source, path), 'w') as f:
        f.write(''.join(out))


if __name__ == '__main__':
    for name in WORKSTATION:
        write(HERE, name + '.png', draw(name).png())
    for name in PREVIEW_NAMES:
        write(PREVIEW, name + '.png', draw(name).png())
    write(HERE, 'Workstation.ico', icon(draw('page_32')))
    valid = Canvas(32, 32); valid.rect(BLUE, 0.0, 0.0, 0.5, 0.5)
    write(HERE, 'TabbedValid.cur', icon(valid, cursor=True))
    invalid = Canvas(32, 32); invalid.disc(RED, 0.25)
    write(HERE, 'TabbedInvalid.cur', icon(invalid, cursor=True))
    for path, entries in FORMS.items():
        resx(path, entries)
